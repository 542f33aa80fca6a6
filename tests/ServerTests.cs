/*
 * Tests host the server in the test process, install sample components by running their
 * assemblies' installers, call them over the IPC channel and uninstall them. Most tests install
 * and uninstall what they use, so the published URIs are state shared across tests.
 */
using System;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using Xunit;

namespace ComponentServer.Tests
{
	public class ServerTests
	{
		/// <summary>
		/// A static constructor runs only once, so the IpcLocal channel and the server URI are
		/// registered once for all tests.
		/// </summary>
		static ServerTests()
		{
			// The server, hosted in the test process as Main hosts it.
			ChannelServices.RegisterChannel(new IpcChannel("IpcLocal"), false);
			RemotingServices.Marshal(new Server(), "ComponentServer.rem");
		}

		// Runs the assembly's installer as InstallUtil does.
		private static void Run(string assemblyName, bool uninstall)
		{
			// For example, Component resolves to Component.dll in the test output directory.
			InstallUtil.Program.Run(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyName + ".dll"), uninstall);
		}

		private static void Install(string assemblyName)
		{
			Run(assemblyName, false);
		}

		private static void Uninstall(string assemblyName)
		{
			Run(assemblyName, true);
		}

		private static T Get<T>(string objectUri)
		{
			return (T)Activator.GetObject(typeof(T), "ipc://IpcLocal/" + objectUri);
		}

		[Fact]
		public void InstalledComponentShowsTheMessage()
		{
			Install("Component");
			string answer = Get<IComponent>("Component.rem").Show("hello");
			// Uninstalling before the asserts keeps a failed assertion from leaving the component
			// installed.
			Uninstall("Component");

			Assert.StartsWith("[Vs. 1.1] ", answer);
			Assert.EndsWith(" hello", answer);
		}

		[Fact]
		public void InstalledAnotherComponentWritesNumberAndMessage()
		{
			Install("AnotherComponent");
			string answer = Get<IAnotherComponent>("AnotherComponent.rem").Write("hello", 7);
			Uninstall("AnotherComponent");

			Assert.StartsWith("[Vs. 1.1] ", answer);
			Assert.EndsWith(" 7-hello", answer);
		}

		[Fact]
		public void UninstalledComponentFailsUntilInstalledAgain()
		{
			Install("Component");
			Uninstall("Component");
			// The proxy stays published after uninstall but no longer serves, so the call throws;
			// reinstalling puts a new component behind the same proxy.
			Assert.Throws<RemotingException>(() => Get<IComponent>("Component.rem").Show("gone"));

			Install("Component");
			Assert.EndsWith(" back", Get<IComponent>("Component.rem").Show("back"));
			Uninstall("Component");
		}

		[Fact]
		public void InstallOfUnknownTypeFailsAndServesNothing()
		{
			ComponentInstallInfo installInfo = new ComponentInstallInfo();
			installInfo.TypeName = "ComponentServer.Missing";
			installInfo.AssemblyName = "Component";
			installInfo.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
			IComponentServer server = Get<IComponentServer>("ComponentServer.rem");

			// The failed install never reaches OnAfterInstall, so Missing.rem is never published
			// and calling it throws.
			Assert.ThrowsAny<Exception>(() => server.OnBeforeInstall("Missing.rem", installInfo));
			Assert.Throws<RemotingException>(() => Get<IComponent>("Missing.rem").Show("none"));
		}
	}
}
