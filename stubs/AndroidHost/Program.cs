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
			// The screens go to standard output; what the app writes to the console goes to the device log.
			var screen = Console.Out;
			Console.SetOut(Console.Error);
			try
			{
				Device.Start(typeof(ZennoRio.Resource).Assembly);
			}
			catch (Exception e)
			{
				screen.WriteLine("error: the app stopped while starting: " + e);
			}
			screen.Write(Device.Execute("screen"));
			screen.WriteLine(Device.Help);
			string line;
			screen.Write("> ");
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
				screen.Write(Device.Execute(line));
				screen.Write("> ");
			}
			// The device closes the app: its own foreground threads (sync, GPS status) end with the process.
			Environment.Exit(0);
		}
	}
}
