// Example client: calls both sample components through the running server.
using System;

using ComponentServer;

namespace Example
{
	public class Program
	{
		public static int Main(string[] args)
		{
			// A message and a number are both required; with fewer arguments the program prints
			// usage and exits with 1 before any remote call.
			if (args.Length < 2)
			{
				Console.WriteLine("Usage: Example <message> <number>");
				return 1;
			}

			// Each component is called in its own try block, so one failure still lets the other
			// run; the exit code is 1 if either call failed.
			int failed = 0;
			try
			{
				IComponent component = (IComponent)Activator.GetObject(typeof(IComponent), "ipc://IpcLocal/Component.rem");
				Console.WriteLine(component.Show(args[0]));
			}
			catch (Exception e)
			{
				Console.WriteLine("Component.rem: " + e.Message);
				failed = 1;
			}
			try
			{
				IAnotherComponent another = (IAnotherComponent)Activator.GetObject(typeof(IAnotherComponent), "ipc://IpcLocal/AnotherComponent.rem");
				Console.WriteLine(another.Write(args[0], int.Parse(args[1])));
			}
			catch (Exception e)
			{
				Console.WriteLine("AnotherComponent.rem: " + e.Message);
				failed = 1;
			}
			return failed;
		}
	}
}
