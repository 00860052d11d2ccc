// Stands in for Paroxe's PDF Renderer, handing on to Docnet.Core (PDFium) to read and render pages.
using System;
using Docnet.Core;
using Docnet.Core.Models;
using UnityEngine;

namespace Paroxe.PdfRenderer
{
	public class PDFDocument : IDisposable
	{
		internal readonly byte[] bytes;
		readonly int pageCount;
		readonly int[] widths = new int[0], heights = new int[0];

		/// <summary>
		/// The password is not passed on to Docnet, unlike Paroxe's PDFDocument, which opens the
		/// document with it.
		/// </summary>
		public PDFDocument(byte[] buffer, string password)
		{
			bytes = buffer;
			try
			{
				lock (DocLib.Instance)
					using (var reader = DocLib.Instance.GetDocReader(buffer, new PageDimensions(1.0)))
					{
						pageCount = reader.GetPageCount();
						widths = new int[pageCount];
						heights = new int[pageCount];
						for (int i = 0; i < pageCount; i++)
							using (var page = reader.GetPageReader(i)) { widths[i] = page.GetPageWidth(); heights[i] = page.GetPageHeight(); }
					}
				IsValid = true;
			}
			catch (Exception) { IsValid = false; }
		}

		public bool IsValid { get; private set; }
		public int GetPageCount() { return pageCount; }
		public PDFPage GetPage(int index) { return new PDFPage(this, index); }
		public int GetPageWidth(int index) { return widths[index]; }
		public int GetPageHeight(int index) { return heights[index]; }
		public void Dispose() { }
	}

	public class PDFPage
	{
		internal readonly PDFDocument document;
		internal readonly int index;
		internal PDFPage(PDFDocument document, int index) { this.document = document; this.index = index; }
	}

	public class PDFRenderer : IDisposable
	{
		public void Dispose() { }
		/// <summary>
		/// Docnet fits the page inside the bounds it is given and keeps the page's aspect ratio, so
		/// the texture can be smaller than width by height, where Paroxe renders it at the size
		/// asked.
		/// </summary>
		public Texture2D RenderPageToTexture(PDFPage page, int width, int height)
		{
			lock (DocLib.Instance)
				using (var reader = DocLib.Instance.GetDocReader(page.document.bytes, new PageDimensions(Math.Min(width, height), Math.Max(width, height))))
				using (var pageReader = reader.GetPageReader(page.index))
				{
					int w = pageReader.GetPageWidth(), h = pageReader.GetPageHeight();
					byte[] bgra = pageReader.GetImage();
					var pixels = new Color32[w * h];
					for (int y = 0; y < h; y++)
						for (int x = 0; x < w; x++)
						{
							int i = ((h - 1 - y) * w + x) * 4;
							int a = bgra[i + 3];
							pixels[y * w + x] = new Color32(Over(bgra[i + 2], a), Over(bgra[i + 1], a), Over(bgra[i], a), 255);
						}
					var texture = new Texture2D(w, h);
					texture.SetPixels32(pixels);
					texture.Apply();
					return texture;
				}
		}

		// PDFium leaves the paper transparent; pages are shown on white.
		static byte Over(byte c, int a) { return (byte)((c * a + 255 * (255 - a)) / 255); }
	}
}
