using System;
using System.Net.Sockets;

namespace ZennoRio
{
	/// <summary>
	/// Whether the ZennoRio data cloud service can be reached.
	/// </summary>
	public static class Reachability
	{
		/// <summary>The service's address: env var ZENNORIO_SERVICE_URL, else the local default.</summary>
		internal static string ServiceAddress
		{
			get
			{
				string url = System.Environment.GetEnvironmentVariable("ZENNORIO_SERVICE_URL");
				return string.IsNullOrEmpty(url) ? "http://127.0.0.1:5080/ZennoRioDataCloudService.svc" : url;
			}
		}

		/// <summary>True when a TCP connection to the service's host and port opens within two seconds.</summary>
		public static bool IsHostReachable()
		{
			try
			{
				Uri uri = new Uri(ServiceAddress);
				using (TcpClient client = new TcpClient())
				{
					return client.ConnectAsync(uri.Host, uri.Port).Wait(2000) && client.Connected;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}
	}

	public class NetworkUnavailableException : Exception
	{
		public NetworkUnavailableException() : base("The ZennoRio data cloud service cannot be reached.") { }
	}
}
