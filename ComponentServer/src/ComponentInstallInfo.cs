/*
 * Holds four strings describing a component to install; each starts empty rather than null, and
 * the setters store any value unchecked.
 */
using System;

namespace ComponentServer
{
	/// <summary>
	/// Marked serializable so instances are copied by value when passed through remoting calls.
	/// </summary>
	[Serializable]
	public class ComponentInstallInfo
	{
		private string typeName = string.Empty;
		private string assemblyName = string.Empty;
		private string applicationBase = string.Empty;
		private string configFileName = string.Empty;

		public string TypeName
		{
			set { typeName = value; }
			get { return typeName; }
		}

		public string AssemblyName
		{
			set { assemblyName = value; }
			get { return assemblyName; }
		}

		public string ApplicationBase
		{
			set { applicationBase = value; }
			get { return applicationBase; }
		}

		public string ConfigFileName
		{
			set { configFileName = value; }
			get { return configFileName; }
		}
	}
}
