// Stand-in for the ZennoRio data cloud server: hosts IZennoRioDataCloudService with SoapCore on loopback.
using System;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SoapCore;
using DorteTro;

namespace CloudService
{
	public sealed class Server : IDisposable
	{
		public const string Path = "/ZennoRioDataCloudService.svc";
		public const string DefaultUrl = "http://127.0.0.1:5080";

		readonly WebApplication app;
		readonly Ops ops;

		// The service address, e.g. http://127.0.0.1:5080/ZennoRioDataCloudService.svc
		public string Url { get; private set; }

		Server(WebApplication app, Ops ops)
		{
			this.app = app;
			this.ops = ops;
		}

		// dotnet run --project stubs/CloudService -- --urls http://127.0.0.1:5080
		public static void Main(string[] args)
		{
			using (var s = Create(args, null, null))
			{
				s.app.Run();
			}
		}

		// Runs the server in this process until disposed; url may name port 0 for a free port.
		public static Server Start(string url, string dbPath)
		{
			var s = Create(new string[0], url, dbPath);
			s.app.StartAsync().GetAwaiter().GetResult();
			s.Url = s.app.Urls.First().TrimEnd('/') + Path;
			return s;
		}

		static Server Create(string[] args, string url, string dbPath)
		{
			var builder = WebApplication.CreateBuilder(args);
			url = url ?? builder.Configuration["urls"] ?? DefaultUrl;
			foreach (var u in url.Split(';'))
			{
				IPAddress ip;
				var host = new Uri(u).Host.Trim('[', ']');
				if (host != "localhost" && !(IPAddress.TryParse(host, out ip) && IPAddress.IsLoopback(ip)))
					throw new ArgumentException("The cloud stand-in binds to loopback only, not " + u);
			}
			builder.WebHost.UseUrls(url);
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			dbPath = dbPath ?? Environment.GetEnvironmentVariable("ZENNORIO_CLOUD_DB") ?? System.IO.Path.Combine(builder.Environment.ContentRootPath, "cloud.db");
			var ops = new Ops(dbPath, System.IO.Path.Combine(AppContext.BaseDirectory, "seed.json"));
			builder.Services.AddSoapCore();
			builder.Services.AddSingleton<IZennoRioDataCloudService>(Dispatch.Create(ops));
			var app = builder.Build();
			((IApplicationBuilder)app).UseSoapEndpoint<IZennoRioDataCloudService>(Path, new SoapEncoderOptions(), SoapSerializer.DataContractSerializer);
			var s = new Server(app, ops);
			s.Url = url.Split(';')[0].TrimEnd('/') + Path;
			return s;
		}

		public void Dispose()
		{
			app.StopAsync().GetAwaiter().GetResult();
			((IDisposable)app).Dispose();
			ops.Close();
		}
	}
}
