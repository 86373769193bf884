using System.ServiceModel;

using ZennoRio.RestAPI;
using DorteTro;

namespace ZennoRio
{
	public class SyncServiceConnectionFactory
	{		
		public SyncServiceConnectionFactory ()
		{
		}

		/// <summary>
		/// A new channel is built on every call; nothing is cached.
		/// </summary>
		static public IZennoRioDataCloudService GetConnection ()
		{	
			return GetCloudClient();
		}
		

		static IZennoRioDataCloudService GetCloudClient()
		{
			var  wrapper = new ZennoRioDataServiceWrapper<IZennoRioDataCloudService>();

			return wrapper.Channel;
		
		}

        static public bool ConnectionInBadState (IZennoRioDataCloudService conn)
		{	
			// If we cache connections, then here is where this check will be done to see
            // if we need to jump out and get a new connection.. for now, this is a stub function that
            // will simply return true after we do a new connection each time.
			return true; 
        }
	}
}
