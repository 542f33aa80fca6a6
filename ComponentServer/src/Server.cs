using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace ComponentServer
{
	/// <summary>
	/// Serves components, each in its own AppDomain, installed and removed by their installers
	/// while the server runs.
	/// </summary>
	public class Server : MarshalByRefObject, IComponentServer
	{
		/// <summary>
		/// Published at a component's object URI in the server's AppDomain. It hands each call,
		/// as its message, to the component's Marshal, which runs it in the component's AppDomain.
		/// </summary>
		private class ComponentProxy : RealProxy
		{
			public AppDomain Domain;
			public ICrossDomainComponent Component;
			public bool Serving;

			public ComponentProxy(Type type) : base(type)
			{
			}

			public override IMessage Invoke(IMessage msg)
			{
				if (!Serving)
					throw new RemotingException("No component is installed at " + msg.Properties["__Uri"]);

				// A MethodCall copy crosses the AppDomain boundary where the message may not.
				return Component.Marshal(new MethodCall(msg));
			}
		}

		// Component proxies by object URI.
		private Hashtable proxies = Hashtable.Synchronized(new Hashtable());

		public static void Main()
		{
			ChannelServices.RegisterChannel(new IpcChannel("IpcLocal"), false);
			RemotingServices.Marshal(new Server(), "ComponentServer.rem");

			Console.WriteLine("Component server running at ipc://IpcLocal/ComponentServer.rem; stop it to end.");
			Thread.Sleep(Timeout.Infinite);
		}

		// Return null so the lease never expires.
		public override Object
		InitializeLifetimeService()
		{
			return null;
		}

		/// <summary>
		/// Loads the component in a new AppDomain; a type or assembly that cannot be loaded
		/// fails the install here, before anything is served.
		/// </summary>
		public void OnBeforeInstall(string objectUri, ComponentInstallInfo installInfo)
		{
			AppDomainSetup setup = new AppDomainSetup();
			setup.ApplicationBase = installInfo.ApplicationBase;
			setup.ConfigurationFile = Path.Combine(installInfo.ApplicationBase, installInfo.ConfigFileName);

			AppDomain domain = AppDomain.CreateDomain(objectUri, null, setup);
			try
			{
				ICrossDomainComponent component = (ICrossDomainComponent)domain.CreateInstanceAndUnwrap(installInfo.AssemblyName, installInfo.TypeName);

				ComponentProxy proxy = (ComponentProxy)proxies[objectUri];
				if (proxy == null)
					proxy = new ComponentProxy(ContractOf(component));
				proxy.Domain = domain;
				proxy.Component = component;
				proxies[objectUri] = proxy;
			}
			catch
			{
				AppDomain.Unload(domain);
				throw;
			}
		}

		public void OnAfterInstall(string objectUri, ComponentInstallInfo installInfo)
		{
			ComponentProxy proxy = (ComponentProxy)proxies[objectUri];

			// Mono cannot disconnect a proxy, so a URI is published once; reinstalling puts the new
			// component behind the same proxy.
			proxy.Serving = true;
			if (RemotingServices.GetServerTypeForUri(objectUri) == null)
				RemotingServices.Marshal((MarshalByRefObject)proxy.GetTransparentProxy(), objectUri);
		}

		/// <summary>
		/// Stops serving the component: calls to its URI fail from now on.
		/// </summary>
		public void OnBeforeUninstall(string objectUri)
		{
			((ComponentProxy)proxies[objectUri]).Serving = false;
		}

		/// <summary>
		/// Unloads the component's AppDomain once the calls in progress have returned.
		/// </summary>
		public void OnAfterUninstall(string objectUri)
		{
			ComponentProxy proxy = (ComponentProxy)proxies[objectUri];

			while (proxy.Component.Refcount > 0)
				Thread.Sleep(100);
			AppDomain.Unload(proxy.Domain);
		}

		/// <summary>
		/// Remoting under Mono takes a call only as the type published at its URI, so the proxy
		/// stands for the contract of this assembly that the component implements.
		/// </summary>
		private static Type ContractOf(ICrossDomainComponent component)
		{
			foreach (Type type in typeof(IComponentServer).Assembly.GetTypes())
				if (type.IsInterface && type != typeof(ICrossDomainComponent) && type.IsInstanceOfType(component))
					return type;
			return typeof(ICrossDomainComponent);
		}
	}
}
