namespace ComponentServer
{
	/// <summary>
	/// Generic interface for a server component.
	/// </summary>	
	public interface IComponent
	{
		/// <summary>
		/// String in and out, so the call crosses domains with serializable values.
		/// </summary>
		string Show(string message);
	}
}
