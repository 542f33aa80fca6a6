/*
 * Declares one operation taking a message and a number and returning a string.
 */
namespace ComponentServer
{
	public interface IAnotherComponent
	{
		string Write(string message, int num);
	}
}
