/*
 * Groups a container name, a blob name and its raw bytes.
 */
namespace DataModel
{
	public class BlobFile
	{
		public BlobFile()
		{

		}
		public string Container {get;set;}
		public string Name {get;set;}
		public byte[] File { get; set; }


	}
}
