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
			server = CloudService.Server.Start("http://127.0.0.1:0", Path.Combine(TestHome.NewFolder("cloud"), "cloud.db"));
			Url = server.Url;
			// The app in this process (rule tests) reaches the same server.
			Environment.SetEnvironmentVariable("ZENNORIO_SERVICE_URL", Url);
		}

		public string Url { get; private set; }

		public void Dispose() { server.Dispose(); }
	}

	[CollectionDefinition("cloud")]
	public class CloudCollection : ICollectionFixture<Cloud> { }
}
