// Stand-in for InstallUtil, the .NET Framework's installer tool, which Mono's installutil.exe
// cannot replace for these installers: it runs the install (or, with /u, the uninstall) hooks of
// each [RunInstaller(true)] Installer in an assembly, with the assemblyPath parameter set.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;

namespace InstallUtil
{
	public class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length == 0)
			{
				Console.WriteLine("Usage: InstallUtil [/u] <assembly.dll>");
				return 1;
			}
			try
			{
				Run(Path.GetFullPath(args[args.Length - 1]), args[0] == "/u");
				return 0;
			}
			catch (TargetInvocationException e)
			{
				Console.WriteLine("Error: " + e.InnerException.Message);
				return 1;
			}
		}

		/// <summary>
		/// Runs the hooks of each installer in the assembly; a hook that throws stops the run.
		/// </summary>
		public static void Run(string assemblyPath, bool uninstall)
		{
			string[] hooks = uninstall ? new string[] { "OnBeforeUninstall", "OnAfterUninstall" } : new string[] { "OnBeforeInstall", "OnAfterInstall" };

			foreach (Type type in Assembly.LoadFrom(assemblyPath).GetTypes())
			{
				RunInstallerAttribute attribute = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
				if (attribute == null || !attribute.RunInstaller)
					continue;

				Installer installer = (Installer)Activator.CreateInstance(type);
				installer.Context = new InstallContext();
				installer.Context.Parameters["assemblyPath"] = assemblyPath;
				foreach (string hook in hooks)
				{
					typeof(Installer).GetMethod(hook, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(installer, new object[] { new Hashtable() });
					Console.WriteLine("{0}: {1} {2} done", Path.GetFileName(assemblyPath), type.FullName, hook);
				}
			}
		}
	}
}
