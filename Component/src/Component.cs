/*
 * Defines a component whose Show method logs the received message with the current AppDomain's
 * friendly name and returns it prefixed with the current time. It also defines an installer that
 * forwards each install and uninstall step to a component server, reached through an IPC remoting
 * URI. The install steps pass the object URI along with lazily built install details; the
 * uninstall steps pass only the URI.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

using ComponentServer;



namespace ComponentServer
{
	public class Component : CrossDomainComponent, IComponent
	{
		public string Show ( string message )
		{
			Console.WriteLine("[Vs. 1.1] Received {0} in AppDomain {1}", message, AppDomain.CurrentDomain.FriendlyName);

			// For the message "hello", this returns "[Vs. 1.1] <local time> hello", with the time
			// in DateTime's default current-culture format.
			return string.Format("[Vs. 1.1] {0} {1}", DateTime.Now, message);
		}
	}

	[RunInstaller(true)]
	public class Installer : System.Configuration.Install.Installer
	{
		private IComponentServer server = null;
		private ComponentInstallInfo installInfo = null;
		private string ObjectUri = "Component.rem";
		
		public Installer()
		{
			InitializeComponent();
		}

		private IComponentServer ComponentServer {
			get {
				// Activator.GetObject only builds a proxy and does not contact the server, so an
				// unreachable server shows up only when an install step makes its call.
				if (this.server == null)
					server = (IComponentServer)Activator.GetObject(typeof(IComponentServer), "ipc://IpcLocal/ComponentServer.rem");
				return this.server;
			}
		}
		
		private ComponentInstallInfo InstallInfo
		{
			get 
			{
				if (this.installInfo == null)
				{
					this.installInfo = new ComponentInstallInfo();
					this.installInfo.TypeName = "ComponentServer.Component";
					this.installInfo.AssemblyName = "Component";
					this.installInfo.ConfigFileName = "Component.dll.config";
					// Reads the assemblyPath parameter of the install Context, so this is only
					// meaningful during an install step; the application base becomes the folder
					// that holds the installed assembly.
					this.installInfo.ApplicationBase = Path.GetDirectoryName(Context.Parameters["assemblyPath"]);
				}
				return this.installInfo;
			} 
		}
		
		protected override void OnBeforeInstall(System.Collections.IDictionary savedState)
		{
			this.ComponentServer.OnBeforeInstall(ObjectUri, InstallInfo);
		}
		
		protected override void OnAfterInstall(System.Collections.IDictionary savedState)
		{
			this.ComponentServer.OnAfterInstall(ObjectUri, InstallInfo);
		}
		
		protected override void OnBeforeUninstall(System.Collections.IDictionary savedState)
		{
			this.ComponentServer.OnBeforeUninstall(ObjectUri);
		}
		
		protected override void OnAfterUninstall(System.Collections.IDictionary savedState)
		{
			this.ComponentServer.OnAfterUninstall(ObjectUri);
		}
		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		
		#region Component Designer generated code
		
		private System.ComponentModel.IContainer components = null;
		

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}    
