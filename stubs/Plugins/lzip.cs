// Stands in for the lzip native zip plugin, handing on to System.IO.Compression.
using System;
using System.IO;
using System.IO.Compression;

public static class lzip
{
	public static int compressDir(string sourceDir, int levelOfCompression, string zipArchive, bool includeRoot)
	{
		string temp = zipArchive + ".part";
		try
		{
			string root = includeRoot ? Path.GetFileName(sourceDir.TrimEnd('/', '\\')) + "/" : "";
			using (ZipArchive zip = ZipFile.Open(temp, ZipArchiveMode.Create))
				foreach (string file in Directory.GetFiles(sourceDir, "*", SearchOption.AllDirectories))
				{
					if (Path.GetFullPath(file) == Path.GetFullPath(zipArchive) || file == temp) continue;
					string entry = root + Path.GetRelativePath(sourceDir, file).Replace('\\', '/');
					zip.CreateEntryFromFile(file, entry, levelOfCompression > 0 ? CompressionLevel.Optimal : CompressionLevel.NoCompression);
				}
			File.Move(temp, zipArchive, true);
			return 1;
		}
		catch (Exception) { File.Delete(temp); return -1; }
	}

	public static int decompress_File(string zipArchive, string outPath, int[] progress)
	{
		return decompress_File(zipArchive, outPath, progress, null, null);
	}

	public static int decompress_File(string zipArchive, string outPath, int[] progress, byte[] fileBuffer, int[] proc)
	{
		try
		{
			Directory.CreateDirectory(outPath);
			ZipFile.ExtractToDirectory(zipArchive, outPath, true);
			return 1;
		}
		catch (Exception) { return -1; }
	}
}
