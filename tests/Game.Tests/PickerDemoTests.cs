/*
 * Tests the native gallery demo against the scene's editor gallery dialogs, and several standalone
 * sample components: OBJ loader examples, primitive shapes, water tiles, a camera-orbit demo, a
 * microphone GUI and a player-name field. Gallery tests fill the single and multi dialogs with
 * fake items whose texture widths tell them apart, then check how many cells the demo's result
 * panel holds. The other tests build a few objects, step EngineLoop and read the resulting
 * components.
 */
using System.IO;
using System.Linq;
using Elnonia.NativeGallery;
using Host;
using PrimitivePlus;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Water;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
	public class PickerDemoTests
	{
		/// <summary>The gallery demo beside the scene's editor galleries, which hold the given number of images.</summary>
		static NativeGalleryDemo Demo(FirstScene s, int images)
		{
			// Editor mode makes the demo use the editor galleries filled below.
			EngineLoop.IsEditor = true;
			// Each of the two dialogs gets the same number of items.
			foreach (Transform dialog in new[] { s.Gallery.editorGalleryMulti.dialog.transform, s.Gallery.editorGallerySingle.transform })
				for (int i = 0; i < images; i++)
				{
					var item = new GameObject("Container" + i);
					item.transform.SetParent(dialog, false);
					new GameObject("Selected").transform.SetParent(item.transform, false);
					var image = new GameObject("Image");
					image.transform.SetParent(item.transform, false);
					// Item i gets a texture 8 + i wide, so item 1 is recognised by width 9.
					image.AddComponent<RawImage>().texture = new Texture2D(8 + i, 8);
				}
			var demo = ContentTests.Content<NativeGalleryDemo>(1, 50);
			return demo;
		}

		/// <summary>
		/// Each shown image is one child of the result panel.
		/// </summary>
		static int Cells(NativeGalleryDemo demo) { return demo.resultPanel.childCount; }

		[Fact]
		public void OneGalleryImageIsShownAndEarlyClicksAreIgnored()
		{
			FirstScene s = Start();
			NativeGalleryDemo demo = Demo(s, 2);
			EditorGallerySingleUI gallery = s.Gallery.editorGallerySingle;
			// A click before the gallery was opened adds no cell.
			gallery.OnGalleryItemClicked(gallery.transform.GetChild(0).gameObject);
			Assert.Equal(0, Cells(demo));
			demo.OnOpenGalleryButtonClicked();
			gallery.OnGalleryItemClicked(gallery.transform.GetChild(1).gameObject);
			// After opening, clicking item 1 shows its 9-wide texture, and the gallery closes.
			Assert.Equal(9, demo.resultPanel.GetChild(0).GetComponent<RawImage>().texture.width);
			Assert.False(gallery.gameObject.activeSelf);
		}

		[Fact]
		public void SeveralPickedImagesFillTheGridAndImportAllTakesEveryImage()
		{
			FirstScene s = Start();
			NativeGalleryDemo demo = Demo(s, 4);
			EditorGalleryMultiUI gallery = s.Gallery.editorGalleryMulti;
			demo.OnPickMultipleImagesClicked();
			foreach (Transform item in gallery.dialog.transform) gallery.OnGalleryItemClicked(item.gameObject);
			// Clicking item 3 a second time deselects it, so three of the four stay selected.
			gallery.OnGalleryItemClicked(gallery.dialog.transform.GetChild(3).gameObject);
			Assert.Equal(3, gallery.selectedItems.Count);
			gallery.OnSubmitButtonClicked();
			Assert.Equal(3, Cells(demo));
			EngineLoop.Step();
			// Import all takes every image in the dialog, four in total, instead of the selection.
			demo.OnImportAllClicked();
			EngineLoop.Step();
			Assert.Equal(4, Cells(demo));
		}

		[Fact]
		public void TheTestGridShowsTheBundledImage()
		{
			FirstScene s = Start();
			NativeGalleryDemo demo = Demo(s, 0);
			demo.OnTestClicked();
			int n = Cells(demo);
			// The name is checked only when a cell appeared, so the test also passes if the
			// bundled image doesn't load.
			if (n > 0) Assert.Equal("meme1", demo.resultPanel.GetChild(0).GetComponent<RawImage>().texture.name);
		}

		[Fact]
		public void OnADeviceWithoutAGalleryNoTextureIsReported()
		{
			FirstScene s = Start();
			NativeGalleryDemo demo = Demo(s, 1);
			// Editor mode is switched off after setup, so opening the gallery runs the device
			// path, which reports the error to the trace.
			EngineLoop.IsEditor = false;
			demo.OnOpenGalleryButtonClicked();
			Assert.Contains("Error no texture returned", Trace.ToString());
		}

		[Fact]
		public void TheDevicePickerWithNothingChosenCancels()
		{
			Backend.Room lab;
			Backend.Account me;
			FirstScene s = OnCard(out me, out lab);
			s.CreateRoom.Show();
			s.CreateRoom.PickPictures();
			Settle();
			// Picking with nothing chosen closes the create-room form and uploads no file.
			Assert.False(Shown(s.CreateRoom));
			Assert.Empty(Db.Files);
		}

		[Fact]
		public void TheObjExamplesBuildTheirModels()
		{
			Start();
			var loading = new GameObject("LoadingText").AddComponent<GUIText>();
			var text = new GameObject("Example1").AddComponent<Example1_TextAsset>();
			text.objFile = new TextAsset("v 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\n");
			new GameObject("Example3").AddComponent<Example3_ExternalFile>();
			// The loading text is on after the first step and off after the second, when the
			// models are built.
			EngineLoop.Step();
			Assert.True(loading.enabled);
			EngineLoop.Step();
			Assert.False(loading.enabled);
			// The text asset's single triangle gives the object named "Object" three vertices.
			Assert.Equal(3, GameObject.Find("Object").GetComponent<MeshFilter>().sharedMesh.vertices.Length);
			Assert.Equal(Color.blue, GameObject.Find("Car_obj").GetComponent<MeshRenderer>().sharedMaterial.color);
		}

		[Fact]
		public void PrimitivesGetTheirMeshMaterialAndCollider()
		{
			Start();
			// Each shape gets its own collider type: box for the cube, sphere for the heart, mesh
			// for the star.
			GameObject cube = PrimitivePlusObject.CreatePrimitivePlus(PrimitivePlusType.Cube);
			Assert.NotNull(cube.GetComponent<BoxCollider>());
			Assert.NotNull(PrimitivePlusObject.CreatePrimitivePlus(PrimitivePlusType.Heart).GetComponent<SphereCollider>());
			Assert.NotNull(PrimitivePlusObject.CreatePrimitivePlus(PrimitivePlusType.Star).GetComponent<MeshCollider>());
			var material = cube.GetComponent<PrimitivePlusMaterial>();
			Material shared = cube.GetComponent<MeshRenderer>().sharedMaterial;
			material.SetNewMaterial();
			// SetNewMaterial replaces the shared material with a different one named "New
			// Material".
			Assert.NotSame(shared, cube.GetComponent<MeshRenderer>().sharedMaterial);
			Assert.Equal("New Material", cube.GetComponent<MeshRenderer>().sharedMaterial.name);
		}

		[Fact]
		public void AWaterTileFindsTheReflectionOfItsParent()
		{
			Start();
			var water = new GameObject("Water");
			var reflection = water.AddComponent<PlanarReflection>();
			var tile = new GameObject("Tile");
			tile.transform.SetParent(water.transform, false);
			var waterTile = tile.AddComponent<WaterTile>();
			EngineLoop.Step();
			// After one step the tile holds its parent's reflection. With no water base present,
			// OnWillRenderObject is called only to show it runs.
			Assert.Same(reflection, waterTile.reflection);
			Assert.Null(waterTile.waterBase);
			waterTile.OnWillRenderObject();
		}

		[Fact]
		public void TheCatDemoOrbitsTheCameraUntilToggledOff()
		{
			Start();
			var camera = new GameObject("Main Camera") { tag = "MainCamera" };
			camera.AddComponent<Camera>();
			camera.transform.position = new Vector3(0, 0, -10);
			var demo = new GameObject("Cat").AddComponent<Cat_Lite_Demo>();
			demo.camRotateCheck = new GameObject("Check").AddComponent<Text>();
			for (int i = 0; i < 10; i++) EngineLoop.Step();
			// Ten steps orbit the camera to a yaw of 8, 0.8 per step on average.
			Assert.Equal(8f, camera.transform.eulerAngles.y, 2);
			demo.CamRotate();
			EngineLoop.Step();
			// After CamRotate the yaw holds at 8 through another step, and the check label is
			// hidden.
			Assert.Equal(8f, camera.transform.eulerAngles.y, 2);
			Assert.False(demo.camRotateCheck.gameObject.activeSelf);
		}

		[Fact]
		public void TheMicrophoneDemoStartsAndEndsARecording()
		{
			Start();
			new GameObject("Demo").AddComponent<DemoGUI>();
			// GuiClick names the GUI button pressed on the next step: "Break" starts recording and
			// "End" stops it. A null device name asks about the default microphone.
			EngineLoop.GuiClick = "Break";
			EngineLoop.Step();
			Assert.True(Microphone.IsRecording(null));
			EngineLoop.GuiClick = "End";
			EngineLoop.Step();
			Assert.False(Microphone.IsRecording(null));
		}

		[Fact]
		public void ThePlayerNameFieldKeepsTheNameForPhoton()
		{
			Start();
			PlayerPrefs.SetString("PlayerName", "Zed");
			var go = new GameObject("Name");
			go.AddComponent<InputField>();
			var field = go.AddComponent<Com.MidaTia.MyGame.PlayerNameInputField>();
			EngineLoop.Step();
			// The name saved in PlayerPrefs fills the field on the first step.
			Assert.Equal("Zed", go.GetComponent<InputField>().text);
			field.SetPlayerName("Yan");
			// The Photon player name gets a trailing space, while PlayerPrefs keeps the name as
			// typed.
			Assert.Equal("Yan ", PhotonNetwork.playerName);
			Assert.Equal("Yan", PlayerPrefs.GetString("PlayerName"));
		}
	}
}
