using System.IO;

public static class FileLocked
{
	/// <summary>
	/// True while another writer holds the file open; a missing file is not locked.
	/// </summary>
	public static bool IsFileLocked(string path)
	{
		if (!File.Exists(path)) {
			return false;
		}
		try {
			using (FileStream stream = File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) {
			}
		} catch (IOException) {
			return true;
		}
		return false;
	}
}
