using System;
using System.IO;
using Xunit;

namespace ZennoRio.Tests
{
	/// <summary>The cloud stand-in, run in the test process on a free loopback port, with a store of its own.</summary>
	public sealed class Cloud : IDisposable
	{
		readonly CloudService.Server server;

		public Cloud()
		{
			DbPath = Path.Combine(TestHome.NewFolder("cloud"), "cloud.db");
			server = CloudService.Server.Start("http://127.0.0.1:0", DbPath);
			Url = server.Url;
			// The app in this process (rule tests) reaches the same server.
			Environment.SetEnvironmentVariable("ZENNORIO_SERVICE_URL", Url);
		}

		public string Url { get; private set; }

		/// <summary>The server's store, for tests that check what reached it.</summary>
		public string DbPath { get; private set; }

		public void Dispose() { server.Dispose(); }
	}

	[CollectionDefinition("cloud")]
	public class CloudCollection : ICollectionFixture<Cloud> { }
}
