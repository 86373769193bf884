// Stand-in for the Android device: starts the ZennoRio app's MainLauncher activity on the Android
// stand-in, prints the screen, then reads one command a line from standard input (see StandIn.Device.Help)
// and prints the screen after each, until "quit" or the end of the input.
using System;
using StandIn;

namespace AndroidHost
{
	static class Program
	{
		static void Main()
		{
			try
			{
				Device.Start(typeof(ZennoRio.Resource).Assembly);
			}
			catch (Exception e)
			{
				Console.WriteLine("error: the app stopped while starting: " + e);
			}
			Console.Write(Device.Execute("screen"));
			Console.WriteLine(Device.Help);
			string line;
			Console.Write("> ");
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
				Console.Write(Device.Execute(line));
				Console.Write("> ");
			}
			// The app's worker threads (sync, GPS) end with the device.
			Environment.Exit(0);
		}
	}
}
