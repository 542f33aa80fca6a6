using System;
using System.Security.Permissions;
using System.Threading;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace ComponentServer
{
	/// <summary>
	/// This class proxies calls to another instance of
	/// ComponentServer.CrossDomainComponent.
	/// 
	/// It defines its own invocation proxy, which stamps each message
	/// with the URI this object was marshaled under and dispatches it
	/// synchronously.
	/// </summary>
	public class CrossDomainComponent : MarshalByRefObject, ICrossDomainComponent
	{
		private class Proxy : RealProxy
		{
			string uri;

			[PermissionSet(SecurityAction.LinkDemand)]
			public Proxy(MarshalByRefObject obj)
			{
				// Marshal registers this object with remoting and yields the URI it is reachable
				// under; that URI is captured once here.
				ObjRef oref = System.Runtime.Remoting.RemotingServices.Marshal(obj);

				uri = oref.URI;
			}

			[SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.Infrastructure)]
			public override IMessage Invoke(IMessage msg)
			{
				// Stamping the URI routes the dispatched message to the object marshaled above,
				// whatever target it arrived with.
				msg.Properties["__Uri"] = uri;

				IMethodReturnMessage ret = (IMethodReturnMessage)ChannelServices.SyncDispatchMessage(msg);

				// Return message to client, as a MethodResponse: a ReturnMessage cannot cross
				// the AppDomain boundary.
				return new MethodResponse(new Header[] {
					new Header("__Return", ret.ReturnValue),
					new Header("__OutArgs", ret.OutArgs),
					new Header("__fault", ret.Exception) }, (IMethodCallMessage)msg);
			}
		}

		// Invocation proxying object.
		private Proxy proxy;

		// Stores the number of active executions.
		private int refcount;

		public CrossDomainComponent()
		{
			// The proxy marshals this instance during construction, so it is registered before the
			// constructor returns.
			proxy = new Proxy(this);
		}

		// Return null so the lease never expires.
		public override Object
		InitializeLifetimeService()
		{
			return null;
		}

		public int Refcount
		{
			get
			{
				lock( this )
				{
					return refcount;
				}
			}
		}

		public IMessage Marshal(IMessage msg)
		{
			try
			{
				// The count rises before dispatch and is lowered in the finally, so it returns to
				// its prior value even when the call throws.
				Interlocked.Increment(ref refcount);

				return proxy.Invoke(msg);
			}
			finally
			{
				Interlocked.Decrement(ref refcount);
			}
		}
	}
}
