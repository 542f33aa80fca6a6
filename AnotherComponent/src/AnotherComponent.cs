using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;

namespace ComponentServer
{
	public class AnotherComponent: CrossDomainComponent, IAnotherComponent
	{
		/// <summary>
		/// Runs in the AppDomain the server made for this component; the console output names that
		/// domain.
		/// </summary>
		public string Write (string message, int num)
		{
			Console.WriteLine ("[Vs. 1.1] Received {0}-{1} in AppDomain {2}", num, message, AppDomain.CurrentDomain.FriendlyName);
			
			return String.Format ("[Vs. 1.1] {0} {1}-{2}", DateTime.Now, num, message);
		}
	}

	[RunInstaller(true)]
	public class Installer : System.Configuration.Install.Installer
	{
		private System.ComponentModel.IContainer components = null;

		private string ObjectUri = "AnotherComponent.rem";

		private IComponentServer server;
		private IComponentServer ComponentServer
		{
			get
			{
				// Activator.GetObject only builds a proxy and does not contact the server, so a
				// server that is not running shows up at the first call, failing the install or
				// uninstall step.
				if (server == null)
					server = (IComponentServer) Activator.GetObject (typeof (ComponentServer.IComponentServer), "ipc://IpcLocal/ComponentServer.rem");

				return server;
			}
		}

		private ComponentInstallInfo installInfo;
		private ComponentInstallInfo InstallInfo
		{
			get
			{
				if (installInfo == null)
				{
					installInfo = new ComponentInstallInfo ();
					installInfo.TypeName = "ComponentServer.AnotherComponent";
					installInfo.AssemblyName = "AnotherComponent";
					installInfo.ConfigFileName = "AnotherComponent.dll.config";
					// Resolved lazily because Context is only filled in once the install run has
					// started; the constructor is too early. The server loads the assembly from
					// this directory.
					installInfo.ApplicationBase = System.IO.Path.GetDirectoryName (Context.Parameters ["assemblyPath"]);
				}

				return installInfo;
			}
		}

		public Installer()
		{
			// This call is required by the Designer.
			InitializeComponent();
		}

		protected override void OnBeforeInstall(IDictionary savedState)
		{
			// The same ObjectUri is passed to every hook; install and uninstall must agree on it
			// or the server cannot match the component.
			ComponentServer.OnBeforeInstall (ObjectUri, InstallInfo);
		}

		protected override void OnAfterInstall(IDictionary savedState)
		{
			ComponentServer.OnAfterInstall (ObjectUri, InstallInfo);
		}

		//Called before the uninstall starts.
		//Invoked when you execute the InstallUtil, where it reads the command line options.
		//Then it searches all components in the assembly being installed for classes marked with the RunInstaller attribute flag set to true.
		//Then executes this method
		protected override void OnBeforeUninstall(IDictionary savedState)
		{
			// Uninstall passes only the URI, so the server has to find the registration by that
			// key alone.
			ComponentServer.OnBeforeUninstall(ObjectUri);
		}

		//Called after the uninstall is complete.
		//Invoked when you execute the InstallUtil, where it reads the command line options.
		//Then it searches all components in the assembly being installed for classes marked with the RunInstaller attribute flag set to true.
		//Then executes this method
		protected override void OnAfterUninstall(IDictionary savedState)
		{
			ComponentServer.OnAfterUninstall(ObjectUri);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
