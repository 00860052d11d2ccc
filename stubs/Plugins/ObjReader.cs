// Stands in for the ObjReader asset: parses OBJ vertices and faces, and an MTL's colours and textures, into GameObjects with a Mesh.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public class ObjReader
{
	public static ObjReader use = new ObjReader();

	public GameObject[] ConvertFile(string path, bool useMtl, Material standard, Material transparent)
	{
		string obj = File.ReadAllText(path);
		string mtl = null;
		string folder = Path.GetDirectoryName(path);
		if (useMtl)
		{
			string lib = Lines(obj).Where(l => l[0] == "mtllib").Select(l => string.Join(" ", l.Skip(1))).FirstOrDefault();
			if (lib == null) throw new InvalidDataException("No mtllib in " + path);
			mtl = File.ReadAllText(Path.Combine(folder, lib));
		}
		return Build(Path.GetFileNameWithoutExtension(path), obj, mtl, folder, standard, transparent);
	}

	public GameObject[] ConvertString(string objText) { return Build("Object", objText, null, null, null, null); }
	public GameObject[] ConvertString(string objText, string mtlText) { return Build("Object", objText, mtlText, null, null, null); }

	static IEnumerable<string[]> Lines(string text)
	{
		return text.Split('\n').Select(l => l.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).Where(l => l.Length > 0 && !l[0].StartsWith("#"));
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>
	/// The file comes back as one GameObject with one submesh, where the asset splits it into
	/// objects and submeshes by group and material; texture coordinates and normals (vt, vn and the
	/// parts of f after '/') are dropped, and no normals are computed.
	/// </summary>
	static GameObject[] Build(string name, string obj, string mtl, string folder, Material standard, Material transparent)
	{
		var vertices = new List<Vector3>();
		var meshVertices = new List<Vector3>();
		var triangles = new List<int>();
		var used = new List<string>();
		foreach (string[] l in Lines(obj))
		{
			if (l[0] == "v" && l.Length >= 4) vertices.Add(new Vector3(F(l[1]), F(l[2]), F(l[3])));
			else if (l[0] == "usemtl" && l.Length > 1 && !used.Contains(l[1])) used.Add(l[1]);
			else if (l[0] == "f" && l.Length >= 4)
			{
				var face = l.Skip(1).Select(p => int.Parse(p.Split('/')[0], CultureInfo.InvariantCulture)).Select(i => i < 0 ? vertices.Count + i : i - 1).ToList();
				for (int i = 1; i + 1 < face.Count; i++)
					foreach (int index in new[] { face[0], face[i], face[i + 1] }) { triangles.Add(meshVertices.Count); meshVertices.Add(vertices[index]); }
			}
		}
		var go = new GameObject(name);
		go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = name, vertices = meshVertices.ToArray(), triangles = triangles.ToArray() };
		MeshRenderer renderer = go.AddComponent<MeshRenderer>();
		var materials = mtl == null ? new List<Material>() : Materials(mtl, folder, standard, transparent, used);
		if (materials.Count == 0) materials.Add(standard == null ? new Material((Shader)null) : new Material(standard));
		renderer.sharedMaterials = materials.ToArray();
		return new[] { go };
	}

	static List<Material> Materials(string mtl, string folder, Material standard, Material transparent, List<string> used)
	{
		var all = new Dictionary<string, Material>();
		Material current = null;
		foreach (string[] l in Lines(mtl))
		{
			if (l[0] == "newmtl") { current = standard == null ? new Material((Shader)null) : new Material(standard); current.name = l.Length > 1 ? l[1] : ""; all[current.name] = current; }
			else if (current == null) continue;
			else if (l[0] == "Kd" && l.Length >= 4) current.color = new Color(F(l[1]), F(l[2]), F(l[3]), current.color.a);
			else if (l[0] == "d" && l.Length > 1 && F(l[1]) < 1 && transparent != null)
			{
				var see = new Material(transparent) { name = current.name, color = new Color(current.color.r, current.color.g, current.color.b, F(l[1])), mainTexture = current.mainTexture };
				current = all[current.name] = see;
			}
			else if (l[0] == "map_Kd" && folder != null)
			{
				string file = Path.Combine(folder, string.Join(" ", l.Skip(1)));
				if (!File.Exists(file)) continue;
				var texture = new Texture2D(2, 2);
				texture.LoadImage(File.ReadAllBytes(file));
				current.mainTexture = texture;
			}
		}
		// Materials after the first fall on no submesh, since the mesh has only one.
		return used.Count == 0 ? all.Values.ToList() : used.Where(all.ContainsKey).Select(n => all[n]).ToList();
	}
}
