/*
 * Opens a channel of contract T to the service address. Its factory is shared by every wrapper of
 * the same T and rebuilt only when Reachability.ServiceAddress has changed.
 */
using System;
using System.ServiceModel;
using System.Xml;

namespace ZennoRio.RestAPI
{
	/// <summary>
	/// A channel of contract T to the ZennoRio data cloud service over SOAP/HTTP, at
	/// Reachability.ServiceAddress. Channels share one factory per address.
	/// </summary>
	public class ZennoRioDataServiceWrapper<T>
	{
		/// <summary>
		/// Static fields are per closed generic type, so each contract T has its own lock, factory
		/// and address.
		/// </summary>
		private static readonly object factoryLock = new object();
		private static ChannelFactory<T> factory;
		private static string factoryAddress;

		public T Channel { get; private set; }

		public ZennoRioDataServiceWrapper()
		{
			string address = Reachability.ServiceAddress;
			lock (factoryLock)
			{
				// The address is read again for each new wrapper, so a changed setting gets a new
				// factory; channels made earlier keep the old one.
				if (factory == null || factoryAddress != address)
				{
					// An https address uses transport security; any other scheme uses none.
					var binding = new BasicHttpBinding(address.StartsWith("https:", StringComparison.OrdinalIgnoreCase)
						? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None);
					// Size limits and reader quotas are set to their maximum so large replies are
					// not rejected.
					binding.MaxReceivedMessageSize = int.MaxValue;
					binding.MaxBufferSize = int.MaxValue;
					binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
					binding.OpenTimeout = binding.CloseTimeout = TimeSpan.FromSeconds(15);
					binding.SendTimeout = binding.ReceiveTimeout = TimeSpan.FromMinutes(2);
					factory = new ChannelFactory<T>(binding, new EndpointAddress(address));
					factoryAddress = address;
				}
				// CreateChannel runs inside the lock so it never uses a factory that another
				// thread is replacing.
				Channel = factory.CreateChannel();
			}
		}
	}
}
