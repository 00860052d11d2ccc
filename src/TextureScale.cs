/*
 * Bilinear resize: each output pixel blends the four nearest mip-0 source pixels, then Resize and
 * SetPixels32 replace the texture's contents.
 */
using UnityEngine;

/// <summary>
/// Resizes a texture in place.
/// </summary>
public static class TextureScale
{
	public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
	{
		Color32[] source = tex.GetPixels32(0);
		int width = tex.width;
		int height = tex.height;
		Color32[] result = new Color32[newWidth * newHeight];
		// Maps the first and last pixels onto each other. For width 4 to 7 the ratio is 0.5, so x
		// = 3 blends columns 1 and 2 equally. A single output column samples column 0 only.
		float ratioX = newWidth > 1 ? (width - 1f) / (newWidth - 1f) : 0;
		float ratioY = newHeight > 1 ? (height - 1f) / (newHeight - 1f) : 0;
		for (int y = 0; y < newHeight; y++) {
			float fy = y * ratioY;
			int y0 = (int)fy;
			int y1 = y0 + 1 < height ? y0 + 1 : y0;
			float ty = fy - y0;
			for (int x = 0; x < newWidth; x++) {
				float fx = x * ratioX;
				int x0 = (int)fx;
				int x1 = x0 + 1 < width ? x0 + 1 : x0;
				float tx = fx - x0;
				result[y * newWidth + x] = Mix(Mix(source[y0 * width + x0], source[y0 * width + x1], tx), Mix(source[y1 * width + x0], source[y1 * width + x1], tx), ty);
			}
		}
		tex.Resize(newWidth, newHeight);
		tex.SetPixels32(result);
		tex.Apply();
	}

	static Color32 Mix(Color32 a, Color32 b, float t)
	{
		// Casting to byte truncates, so blends round down.
		return new Color32((byte)(a.r + (b.r - a.r) * t), (byte)(a.g + (b.g - a.g) * t), (byte)(a.b + (b.b - a.b) * t), (byte)(a.a + (b.a - a.a) * t));
	}
}
