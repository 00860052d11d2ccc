/*
 * One room file's record: ids, name, type, page number, thumbnail and description.
 */
namespace Jallator.LoginSystem
{
	public class FileClass
	{
		public int ID;
		public int RoomID;
		public string Filename;
		public int Type;
		public int PageNumber;
		public string ThumbnailFilename;
		public string ThumbnailFilepath;
		public string FileDescription;
	}
}
