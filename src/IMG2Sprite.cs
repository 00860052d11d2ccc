/*
 * Reads an image file from disk into a texture and wraps it in a sprite, through one shared
 * instance made on first use. A missing file, or bytes that LoadImage rejects, gives null. The
 * sprite spans the whole texture with its pivot at the bottom-left corner.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Loads an image file into a sprite.
/// </summary>
public class IMG2Sprite
{
	static IMG2Sprite _instance;

	public static IMG2Sprite instance {
		get {
			if (_instance == null) {
				_instance = new IMG2Sprite();
			}
			return _instance;
		}
	}

	public Sprite LoadNewSprite(string filePath, float pixelsPerUnit)
	{
		Texture2D texture = LoadTexture(filePath);
		if (texture == null) {
			return null;
		}
		return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0), pixelsPerUnit);
	}

	public Texture2D LoadTexture(string filePath)
	{
		if (!File.Exists(filePath)) {
			return null;
		}
		Texture2D texture = new Texture2D(2, 2);
		return texture.LoadImage(File.ReadAllBytes(filePath)) ? texture : null;
	}
}
