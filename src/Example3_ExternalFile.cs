/*
 * Waits one frame, then has ObjReader convert an OBJ file under the project's data folder, using
 * the given standard and transparent materials.
 */
using UnityEngine;
using System.Collections;

public class Example3_ExternalFile : MonoBehaviour {

	public string objFileName = "Car_obj.txt";
	public Material standardMaterial;
	public Material transparentMaterial;

	IEnumerator Start(){
		yield return null;

		// Overwrites the field itself, so the prefix is added again if Start runs more than once.
		objFileName = Application.dataPath + "/ObjReader/Sample Files/" +  objFileName;
		ObjReader.use.ConvertFile(objFileName, true, standardMaterial, transparentMaterial);
	}
}
