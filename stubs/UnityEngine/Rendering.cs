// Stands in for Unity's cameras, renderers, meshes, materials and textures (real pixels through StbImageSharp).
using System;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); } }
		public static Camera current { get; internal set; }
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1;
	}

	public class Renderer : Component
	{
		Material instance;
		Material[] instances;
		public Material sharedMaterial { get; set; }
		public Material[] sharedMaterials { get { return sharedList ?? new[] { sharedMaterial }; } set { sharedList = value; sharedMaterial = value.FirstOrDefault(); } }
		Material[] sharedList;
		public bool enabled { get { return enabledValue; } set { enabledValue = value; } }

		public Material material
		{
			get
			{
				if (instance == null) instance = sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial);
				return sharedMaterial = instance;
			}
		}

		public Material[] materials
		{
			get
			{
				if (instances == null) instances = sharedMaterials.Select(m => m == null ? new Material((Shader)null) : new Material(m)).ToArray();
				return instances;
			}
		}

		/// <summary>
		/// In this stub the box is centred at the origin and sized from the mesh's vertex extents
		/// times lossyScale, ignoring rotation. Unity's bounds surround the placed, rotated mesh in
		/// world space.
		/// </summary>
		public Bounds bounds
		{
			get
			{
				var filter = GetComponent<MeshFilter>();
				Vector3[] v = filter == null || filter.sharedMesh == null ? new Vector3[0] : filter.sharedMesh.vertices;
				if (v.Length == 0) return new Bounds();
				Vector3 size = new Vector3(v.Max(p => p.x) - v.Min(p => p.x), v.Max(p => p.y) - v.Min(p => p.y), v.Max(p => p.z) - v.Min(p => p.z));
				return new Bounds { size = Vector3.Scale(size, transform.lossyScale) };
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		Mesh instance;
		public Mesh sharedMesh { get; set; }
		public Mesh mesh { get { if (instance == null) instance = sharedMesh ?? new Mesh(); return sharedMesh = instance; } }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
	}

	public class Material : Object
	{
		public Material(Material source) { name = source.name; mainTexture = source.mainTexture; color = source.color; }
		public Material(Shader shader) { name = shader == null ? "" : shader.name; }
		public Texture mainTexture { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here, unlike Unity, which returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public FilterMode filterMode { get; set; }
		public int anisoLevel { get; set; }
	}

	public class Texture2D : Texture
	{
		Color32[] pixels;
		readonly bool mipChain;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			this.mipChain = mipChain;
			pixels = new Color32[width * height];
		}

		public TextureFormat format { get; private set; }
		public int mipmapCount { get { return mipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) : 1; } }

		public bool LoadImage(byte[] data)
		{
			ImageResult image;
			try { image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			width = image.Width;
			height = image.Height;
			format = TextureFormat.RGBA32;
			pixels = new Color32[width * height];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					int i = ((height - 1 - y) * width + x) * 4;
					pixels[y * width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
				}
			return true;
		}

		byte[] TopDown()
		{
			var data = new byte[width * height * 4];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[y * width + x];
					int i = ((height - 1 - y) * width + x) * 4;
					data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b; data[i + 3] = c.a;
				}
			return data;
		}

		public byte[] EncodeToJPG()
		{
			var stream = new MemoryStream();
			new ImageWriter().WriteJpg(TopDown(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, 75);
			return stream.ToArray();
		}

		public byte[] EncodeToPNG()
		{
			var stream = new MemoryStream();
			new ImageWriter().WritePng(TopDown(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
			return stream.ToArray();
		}

		/// <summary>
		/// Empty in this stub, since the pixel array is the texture; Unity uploads the changes to
		/// the GPU.
		/// </summary>
		public void Apply() { }
		/// <summary>
		/// The mip level is ignored and the full-size pixels are returned, unlike Unity.
		/// </summary>
		public Color32[] GetPixels32(int miplevel) { return (Color32[])pixels.Clone(); }
		public void SetPixels32(Color32[] colors) { pixels = (Color32[])colors.Clone(); }

		public bool Resize(int newWidth, int newHeight) { width = newWidth; height = newHeight; pixels = new Color32[width * height]; return true; }
	}

	public enum TextureFormat { RGBA32 = 4, PVRTC_RGB2 = 30, PVRTC_RGB4 = 32 }
	public enum FilterMode { Point, Bilinear, Trilinear }

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		/// <summary>
		/// Rect, pivot and pixels per unit are ignored in this stub.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return new Sprite { texture = texture }; }
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
		/// <summary>
		/// Any matching file is read as an image into a Texture2D, so Load&lt;TextAsset&gt; gives
		/// null here, unlike Unity.
		/// </summary>
		public static Object Load(string path)
		{
			string file = Directory.Exists(EngineLoop.ResourcesPath) ? Directory.GetFiles(EngineLoop.ResourcesPath, path + ".*").FirstOrDefault() : null;
			if (file == null) return null;
			var texture = new Texture2D(2, 2);
			texture.LoadImage(File.ReadAllBytes(file));
			texture.name = path;
			return texture;
		}
		public static object UnloadUnusedAssets() { return null; }
		public static T[] FindObjectsOfTypeAll<T>() where T : Object { return EngineLoop.objects.SelectMany(o => o.components).OfType<T>().Where(c => !c.destroyed).ToArray(); }
	}

	public class GUIText : Behaviour
	{
		public string text { get; set; }
	}

	public static class GUI
	{
		public static bool Button(Rect position, string text) { return EngineLoop.GuiClick == text; }
	}
}
