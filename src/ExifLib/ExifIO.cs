/*
 * Reads signed and unsigned 16- and 32-bit integers, 32-bit floats and 64-bit doubles from a byte
 * array at a given offset, in either byte order. Each method compares the requested order with the
 * platform's order. When they match it converts the bytes in place with BitConverter; otherwise it
 * copies them reversed into a small array and converts that.
 */
using System;

namespace ExifLib
{
	public static class ExifIO
	{

		public static short ReadShort(byte[] Data, int offset, bool littleEndian)
		{
			// The check is true when the data's byte order equals the machine's, so no reordering
			// is needed. On a little-endian machine, little-endian data goes straight through.
			if(littleEndian && BitConverter.IsLittleEndian || !littleEndian && !BitConverter.IsLittleEndian)
				return BitConverter.ToInt16(Data, offset);
			// The bytes are swapped for BitConverter. For example, big-endian bytes 0x12 0x34 on a
			// little-endian machine become {0x34, 0x12}, which ReadUShort returns as 0x1234.
			byte[] formatedData = {Data[offset + 1], Data[offset]};
			return BitConverter.ToInt16(formatedData, 0);
		}
		public static ushort ReadUShort(byte[] Data, int offset, bool littleEndian)
		{
			if(littleEndian && BitConverter.IsLittleEndian || !littleEndian && !BitConverter.IsLittleEndian)
				return BitConverter.ToUInt16(Data, offset);
			byte[] formatedData = {Data[offset + 1], Data[offset]};
			return BitConverter.ToUInt16(formatedData, 0);
		}
		public static int ReadInt(byte[] Data, int offset, bool littleEndian)
		{
			if(littleEndian && BitConverter.IsLittleEndian || !littleEndian && !BitConverter.IsLittleEndian)
				return BitConverter.ToInt32(Data, offset);
			byte[] formatedData = {Data[offset + 3], Data[offset + 2], Data[offset + 1], Data[offset]};
			return BitConverter.ToInt32(formatedData, 0);
		}
		public static uint ReadUInt(byte[] Data, int offset, bool littleEndian)
		{
			if(littleEndian && BitConverter.IsLittleEndian || !littleEndian && !BitConverter.IsLittleEndian)
				return BitConverter.ToUInt32(Data, offset);
			byte[] formatedData = {Data[offset + 3], Data[offset + 2], Data[offset + 1], Data[offset]};
			return BitConverter.ToUInt32(formatedData, 0);
		}
		public static float ReadSingle(byte[] Data, int offset, bool littleEndian)
		{
			if(littleEndian && BitConverter.IsLittleEndian || !littleEndian && !BitConverter.IsLittleEndian)
				return BitConverter.ToSingle(Data, offset);
			byte[] formatedData = {Data[offset + 3], Data[offset + 2], Data[offset + 1], Data[offset]};
			return BitConverter.ToSingle(formatedData, 0);
		}
		public static double ReadDouble(byte[] Data, int offset, bool littleEndian)
		{
			if(littleEndian && BitConverter.IsLittleEndian || !littleEndian && !BitConverter.IsLittleEndian)
				return BitConverter.ToDouble(Data, offset);
			// All eight bytes are reversed in the same way as the four-byte readers. An offset
			// with fewer than eight bytes after it throws on the array index.
			byte[] formatedData = {Data[offset + 7], Data[offset + 6], Data[offset + 5], Data[offset + 4], Data[offset + 3], Data[offset + 2], Data[offset + 1], Data[offset]};
			return BitConverter.ToDouble(formatedData, 0);
		}
	}
}
