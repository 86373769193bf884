using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace ZennoRio.Tests
{
	/// <summary>
	/// The app keeps its database at $HOME/ZENNORIO_DB: the tests run in a HOME of their own.
	/// </summary>
	static class TestHome
	{
		public static string Path { get; private set; }

		[ModuleInitializer]
		internal static void Init()
		{
			Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zennorio-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path);
			Environment.SetEnvironmentVariable("HOME", Path);
			// .NET on Linux answers SpecialFolder.Personal from XDG_DOCUMENTS_DIR; on the device it is the app's files folder.
			Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Path);
		}
	}
}
