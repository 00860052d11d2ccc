// Stands in for the app's FTP client: the file server is a local folder (ServerFolder), which the backend stand-in also serves over HTTP.
using System;
using System.IO;
using System.Linq;

public class ftp
{
	/// <summary>The folder that holds the file server's files: FILE_SERVER_FOLDER, else file-server under the temp folder.</summary>
	public static string ServerFolder = Environment.GetEnvironmentVariable("FILE_SERVER_FOLDER") ?? Path.Combine(Path.GetTempPath(), "file-server");

	public int status = -1;
	public string progressString;

	public ftp(string host, string user, string password) { }

	/// <summary>Maps a remote path (with or without scheme and host) into ServerFolder.</summary>
	static string Local(string remote)
	{
		string path = remote.Replace('\\', '/');
		int scheme = path.IndexOf("://", StringComparison.Ordinal);
		if (scheme >= 0) { int slash = path.IndexOf('/', scheme + 3); path = slash < 0 ? "" : path.Substring(slash); }
		return Path.Combine(ServerFolder, path.TrimStart('/'));
	}

	public void download(string remotePath, string localPath)
	{
		string source = Local(remotePath);
		progressString = "0%";
		if (File.Exists(source))
		{
			Directory.CreateDirectory(Path.GetDirectoryName(localPath));
			File.Copy(source, localPath, true);
			progressString = "100%";
		}
		else progressString = "File not found";
		status = 3;
	}

	public void upload(string remotePath, string localPath, string folder, string roomId, string isThumb)
	{
		string target = Local(remotePath);
		Directory.CreateDirectory(Path.GetDirectoryName(target));
		File.Copy(localPath, target, true);
		progressString = "100%";
		status = 3;
	}

	public void createDirectory(string remoteDir) { Directory.CreateDirectory(Local(remoteDir)); }

	public string[] directoryListSimple(string remoteDir)
	{
		string dir = Local(remoteDir);
		if (!Directory.Exists(dir)) return new string[] { "" };
		return new[] { ".", ".." }.Concat(Directory.GetFileSystemEntries(dir).Select(Path.GetFileName)).ToArray();
	}

	public DateTime getFileCreatedDateTime(string remotePath)
	{
		string file = Local(remotePath);
		return File.Exists(file) ? File.GetLastWriteTime(file) : new DateTime(2008, 3, 28);
	}

	public void delete(string remotePath)
	{
		string file = Local(remotePath);
		if (File.Exists(file)) File.Delete(file);
	}
}
