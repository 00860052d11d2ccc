/*
 * Builds small media inputs for the tests: JPEG bytes from a blank texture, a JPEG with an
 * orientation block added, a PDF with a chosen page count, and an OBJ model folder. Each method
 * works on its own and shares no state with the others. The file-writing helpers create their
 * folder first and return the path of the main file.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>Small images, PDFs and OBJ folders made for the tests.</summary>
	public static class Media
	{
		/// <summary>
		/// A new texture of the given size encoded to JPEG, so a test can check width and height
		/// after a round trip.
		/// </summary>
		public static byte[] Jpg(int width, int height) { return new Texture2D(width, height).EncodeToJPG(); }

		/// <summary>The JPEG with an EXIF block carrying the orientation (big-endian TIFF).</summary>
		public static byte[] WithOrientation(byte[] jpg, int orientation)
		{
			// The single orientation value is written into this block with a byte cast.
			var exif = new List<byte> { 0xFF, 0xE1, 0, 34, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0, (byte)'M', (byte)'M', 0, 42, 0, 0, 0, 8, 0, 1, 0x01, 0x12, 0, 3, 0, 0, 0, 1, 0, (byte)orientation, 0, 0, 0, 0, 0, 0 };
			// The first two bytes of the source are kept at the front, and the block goes right
			// after them, ahead of the rest of the file.
			var result = new List<byte> { jpg[0], jpg[1] };
			result.AddRange(exif);
			for (int i = 2; i < jpg.Length; i++) result.Add(jpg[i]);
			return result.ToArray();
		}

		/// <summary>
		/// Object 1 is the catalog, object 2 the page tree, and objects 3 to pages+2 are the pages.
		/// With pages = 2 the Kids list is "3 0 R 4 0 R ", there are 4 objects, and the
		/// cross-reference /Size is 5.
		/// </summary>
		public static byte[] Pdf(int pages)
		{
			var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>" };
			var kids = new StringBuilder();
			for (int i = 0; i < pages; i++) kids.Append(3 + i).Append(" 0 R ");
			objects.Add("<< /Type /Pages /Kids [" + kids + "] /Count " + pages + " >>");
			for (int i = 0; i < pages; i++) objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 200 100] >>");
			var pdf = new StringBuilder("%PDF-1.4\n");
			var offsets = new List<int>();
			// Each object's offset is recorded before it is written. Because the text is ASCII,
			// string length equals byte offset.
			for (int i = 0; i < objects.Count; i++) { offsets.Add(pdf.Length); pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n"); }
			int xref = pdf.Length;
			// The table has one entry more than there are objects, for the free entry 0 written
			// here.
			pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
			// Offsets are padded to ten digits, in the same order as the objects.
			foreach (int o in offsets) pdf.Append(o.ToString("D10")).Append(" 00000 n \n");
			pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
			return Encoding.ASCII.GetBytes(pdf.ToString());
		}

		/// <summary>A model folder: model.obj (one triangle using a red material) and model.mtl.</summary>
		public static string Obj(string folder, int extraFiles = 0, int bigBytes = 0)
		{
			Directory.CreateDirectory(folder);
			string obj = Path.Combine(folder, "model.obj");
			// Three vertices and one face that uses the material "red" from model.mtl.
			File.WriteAllText(obj, "mtllib model.mtl\nv 0 0 0\nv 2 0 0\nv 0 4 0\nusemtl red\nf 1 2 3\n");
			File.WriteAllText(Path.Combine(folder, "model.mtl"), "newmtl red\nKd 1 0 0\n");
			for (int i = 0; i < extraFiles; i++) File.WriteAllText(Path.Combine(folder, "part" + i + ".txt"), "x");
			if (bigBytes > 0) File.WriteAllBytes(Path.Combine(folder, "big.bin"), new byte[bigBytes]);
			return obj;
		}

		public static string Write(string folder, string name, byte[] data)
		{
			// The folder is created first, so a test can name a folder that does not exist yet.
			Directory.CreateDirectory(folder);
			string path = Path.Combine(folder, name);
			File.WriteAllBytes(path, data);
			return path;
		}
	}
}
