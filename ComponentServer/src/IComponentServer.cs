namespace ComponentServer
{
	/// <summary>
	/// Interface for a class capable of serving components.
	/// </summary>
	public interface IComponentServer
	{
		/// <summary>
		/// Install hooks take the install details; uninstall hooks get only the object URI.
		/// </summary>
		void OnBeforeInstall( string objectUri,
			ComponentInstallInfo installInfo );

		void OnAfterInstall( string objectUri,
			ComponentInstallInfo installInfo );

		void OnBeforeUninstall( string objectUri );

		void OnAfterUninstall( string objectUri ); 
	}
}
