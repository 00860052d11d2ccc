// Stands in for ExifLib's reader: finds the EXIF orientation of a JPEG with the ExifIO of src/ExifLib.
using System.Text;

namespace ExifLib
{
	public enum ExifOrientation { TopLeft = 1, BottomRight = 3, TopRight = 6, BottomLeft = 8, Undefined = 9 }

	public class JpegInfo
	{
		public string FileName;
		public ExifOrientation Orientation = ExifOrientation.TopLeft;
	}

	public static class ExifReader
	{
		/// <summary>
		/// Only FileName and the orientation tag are filled; ExifLib's ReadJpeg also reads image
		/// sizes, dates, camera fields and the thumbnail.
		/// </summary>
		public static JpegInfo ReadJpeg(byte[] data, string name)
		{
			var info = new JpegInfo { FileName = name };
			if (data == null || data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) return info;
			int pos = 2;
			while (pos + 4 <= data.Length && data[pos] == 0xFF)
			{
				int marker = data[pos + 1];
				int length = ExifIO.ReadUShort(data, pos + 2, false);
				if (marker == 0xDA || marker == 0xD9) break;
				if (marker == 0xE1 && pos + 10 <= data.Length && Encoding.ASCII.GetString(data, pos + 4, 4) == "Exif")
				{
					ReadOrientation(data, pos + 10, info);
					break;
				}
				pos += 2 + length;
			}
			return info;
		}

		static void ReadOrientation(byte[] data, int tiff, JpegInfo info)
		{
			if (tiff + 8 > data.Length) return;
			bool little = data[tiff] == (byte)'I';
			int ifd = tiff + ExifIO.ReadInt(data, tiff + 4, little);
			if (ifd + 2 > data.Length) return;
			int count = ExifIO.ReadUShort(data, ifd, little);
			for (int i = 0; i < count && ifd + 2 + i * 12 + 12 <= data.Length; i++)
			{
				int entry = ifd + 2 + i * 12;
				if (ExifIO.ReadUShort(data, entry, little) != 0x0112) continue;
				int value = ExifIO.ReadUShort(data, entry + 8, little);
				if (value >= 1 && value <= 8) info.Orientation = (ExifOrientation)value;
				return;
			}
		}
	}
}
