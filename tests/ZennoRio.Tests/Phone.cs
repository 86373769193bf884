using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace ZennoRio.Tests
{
	/// <summary>
	/// A phone: the device host (stubs/AndroidHost) running the app in a process of its own, with its own
	/// HOME (so its own database), talking to the cloud stand-in. Commands are the host's; each answers the screen.
	/// </summary>
	public sealed class Phone : IDisposable
	{
		readonly Process process;
		readonly StringBuilder stderr = new StringBuilder();

		public Phone(Cloud cloud, string home = null)
		{
			Home = home ?? TestHome.NewFolder("phone");
			var dll = Path.Combine(TestHome.RepoRoot, "stubs", "AndroidHost", "bin", TestHome.Configuration, "net10.0", "AndroidHost.dll");
			var info = new ProcessStartInfo("dotnet", "\"" + dll + "\"")
			{
				RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
			};
			info.Environment["HOME"] = Home;
			info.Environment["ZENNORIO_SERVICE_URL"] = cloud == null ? "http://127.0.0.1:9/ZennoRioDataCloudService.svc" : cloud.Url;
			process = Process.Start(info);
			process.ErrorDataReceived += (s, e) => { lock (stderr) stderr.AppendLine(e.Data); };
			process.BeginErrorReadLine();
			Screen = ReadScreen();
		}

		public string Home { get; private set; }

		/// <summary>The last screen the host printed.</summary>
		public string Screen { get; private set; }

		public string Log { get { lock (stderr) return stderr.ToString(); } }

		public string Send(string command)
		{
			process.StandardInput.WriteLine(command);
			process.StandardInput.Flush();
			return Screen = ReadScreen();
		}

		/// <summary>Lets the app work (background sync, server calls) until the screen shows the text.</summary>
		public string WaitFor(string text, int seconds = 20)
		{
			var until = DateTime.UtcNow.AddSeconds(seconds);
			while (!Screen.Contains(text) && DateTime.UtcNow < until)
				Send("wait 0.3");
			Assert.True(Screen.Contains(text), "the screen never showed \"" + text + "\":\n" + Screen + "\n-- device log --\n" + Log);
			return Screen;
		}

		// The host prints a screen, then "> " when it waits for the next command.
		string ReadScreen()
		{
			var text = new StringBuilder();
			var reader = process.StandardOutput;
			var timeout = DateTime.UtcNow.AddSeconds(60);
			while (true)
			{
				int c = reader.Read();
				if (c < 0) break;
				text.Append((char)c);
				if (text.Length >= 2 && text[text.Length - 2] == '>' && text[text.Length - 1] == ' ' && (text.Length == 2 || text[text.Length - 3] == '\n'))
					break;
				if (DateTime.UtcNow > timeout) break;
			}
			return text.ToString();
		}

		public void Dispose()
		{
			try
			{
				process.StandardInput.WriteLine("quit");
				process.StandardInput.Close();
				if (!process.WaitForExit(10000)) process.Kill(true);
			}
			catch (InvalidOperationException) { }
			process.Dispose();
		}
	}
}
