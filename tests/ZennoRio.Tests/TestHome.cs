using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace ZennoRio.Tests
{
	/// <summary>
	/// The app keeps its database at $HOME/ZENNORIO_DB: the tests run in a HOME of their own, and each
	/// phone (device host process) gets a folder of its own under it.
	/// </summary>
	static class TestHome
	{
		public static string Path { get; private set; }

		public static string RepoRoot { get; private set; }

		public static string Configuration { get; private set; }

		[ModuleInitializer]
		internal static void Init()
		{
			Path = NewFolder("home");
			Environment.SetEnvironmentVariable("HOME", Path);
			// .NET on Linux answers SpecialFolder.Personal from XDG_DOCUMENTS_DIR; on the device it is the app's files folder.
			Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Path);
			var bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/'));
			Configuration = bin.Parent.Name;
			RepoRoot = bin.Parent.Parent.Parent.Parent.Parent.FullName;
		}

		public static string NewFolder(string name)
		{
			var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zennorio-tests", name + "-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}
	}
}
