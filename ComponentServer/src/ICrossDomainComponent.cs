/*
 * Exposes an active-call count and a message-forwarding entry point, as CrossDomainComponent
 * implements.
 */
using System.Runtime.Remoting.Messaging;

namespace ComponentServer
{
	public interface ICrossDomainComponent
	{
		int Refcount { get; }

		IMessage Marshal(IMessage msg);
	}
}
