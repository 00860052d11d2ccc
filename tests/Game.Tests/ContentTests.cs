/*
 * Tests the room's content components (photo frame, 360 sphere, PDF panel, OBJ model) as they come
 * up on the owner's client and on another player's. Content builds each one on an inactive
 * GameObject with a PhotonView and renderers, then wakes it. In the photo-frame test the source is
 * written into the served room folder. In the other tests Picked uploads a file through the room
 * card and then deletes the local cache, so the content has to fetch the file again. The asserts
 * read the texture a renderer shows, the object's transform and the files left in the local cache.
 */
using System.IO;
using Backend;
using Host;
using Jallator.LoginSystem;
using UnityEngine;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
	/// <summary>The room's content objects as the network spawns them: the owner's copy and another player's.</summary>
	public class ContentTests
	{
		Account me;
		Room lab;

		FirstScene InRoom()
		{
			FirstScene s = OnCard(out me, out lab);
			JoinRoom();
			return s;
		}

		/// <summary>The owner picks the file on the room card; the room then loads on another device, whose local cache is empty.</summary>
		void Picked(FirstScene s, string path, int fileType)
		{
			RoomFileTests.Pick(s, path, fileType);
			Until(() => Db.Files.Count > 0);
			// The recursive delete clears this room's local cache folder, so the content under
			// test must download its file from the served copy.
			Directory.Delete(LoginSystem.Settings.propsLocal + lab.ID, true);
		}

		string Input(string name, byte[] data) { return Media.Write(Files + "-input", name, data); }

		/// <summary>A content object with view and renderer; set fills the fields the spawner gives it.</summary>
		public static T Content<T>(int owner, int view, System.Action<T> set = null, params string[] parts) where T : Component
		{
			// The object is created inactive so that the view, the renderers and T are all in
			// place, and set has run, before Unity wakes any of them on SetActive(true).
			var go = new GameObject(typeof(T).Name + view);
			go.SetActive(false);
			go.AddComponent<PhotonView>().ownerId = owner;
			go.GetComponent<PhotonView>().viewID = view;
			go.AddComponent<MeshRenderer>();
			foreach (string part in parts) SceneBuilder.Part(go.transform, part).AddComponent<MeshRenderer>();
			var b = new SceneBuilder("Content " + view);
			// The object already has a PhotonView, so asking for one returns that view instead of
			// adding a second.
			T content = typeof(T) == typeof(PhotonView) ? go.GetComponent<T>() : b.AddTo<T>(go);
			if (set != null) set(content);
			b.Wire();
			go.SetActive(true);
			return content;
		}

		/// <summary>
		/// Writes under Files/rooms/&lt;room ID&gt;/&lt;folder&gt;, the served location the photo
		/// test places its source in.
		/// </summary>
		string Served(string folder, string name, byte[] data) { return Media.Write(Path.Combine(Files, "rooms", lab.ID.ToString(), folder), name, data); }
		static Texture Shown(Component c) { return c.GetComponent<Renderer>().material.mainTexture; }

		[Fact]
		public void APhotoFrameLoadsItsPhotoAndSyncsItsValues()
		{
			OnCard(out me, out lab);
			// The served photo is 14 by 7 and carries an orientation tag. The asserts expect the
			// seen copy scaled to 14 by 7 by .05, and both copies turned 270 degrees about z.
			Served("Photos", "desk.jpg", Media.WithOrientation(Media.Jpg(14, 7), 6));
			var owner = Content<CubePictureSettings>(1, 30, c => { c.mySourceFile = "desk.jpg"; c.fileID = 5; c.FileDescription = "my desk"; c.PositionX = 2.5f; });
			// It has the same view ID, 30, as the owner's copy, but it is owned by player 2 and
			// given no values, so everything it shows must come from the owner's copy.
			var seen = Content<CubePictureSettings>(2, 30);
			// The frames are there before the room is joined: joining loads each photo once, so it turns once.
			JoinRoom();
			Until(() => Shown(seen) != null && Shown(owner) != null);
			Assert.Equal(new object[] { "desk.jpg", 5, 2.5f, "my desk" }, new object[] { seen.mySourceFile, seen.fileID, seen.PositionX, seen.descriptionText.text });
			Assert.Equal(new Vector3(14, 7, .05f).ToString(), seen.transform.localScale.ToString());
			Assert.Equal(270f, seen.transform.eulerAngles.z, 2);
			Assert.Equal(270f, owner.transform.eulerAngles.z, 2);
			// The photo is kept in the room's local Photos folder, and the Photos pref records
			// that the download finished.
			Assert.True(File.Exists(LoginSystem.Settings.propsLocal + lab.ID + "/Photos/desk.jpg"));
			Assert.Equal("Finished Downloading", PlayerPrefs.GetString("Photos"));
		}

		[Fact]
		public void AFrameWithoutASourceRemovesItself()
		{
			InRoom();
			var lonely = Content<CubePictureSettings>(2, 31);
			// A frame with no source file is expected to destroy itself; Unity's == null is true
			// for a destroyed object.
			Until(() => lonely == null, 400);
		}

		[Fact]
		public void ASphereShowsIts360Photo()
		{
			Picked(InRoom(), Input("pano.jpg", Media.Jpg(16, 8)), 1);
			var sphere = Content<SpherePictureSettings>(1, 32, c => c.mySourceFile = "pano.jpg");
			Until(() => Shown(sphere) != null);
			// The 16 by 8 source keeps its 2:1 width to height on the sphere.
			Assert.Equal(2 * Shown(sphere).height, Shown(sphere).width);
		}

		[Fact]
		public void APdfPanelRendersItsPageOnBothSides()
		{
			Picked(InRoom(), Input("deck.pdf", Media.Pdf(2)), 2);
			var panel = Content<PDFStartScript>(1, 33, c => { c.mySourceFile = "deck.pdf"; c.PageNumber = 2; }, "RearQuadPDF");
			Until(() => Shown(panel) != null);
			// The front quad and the rear quad must share one texture object.
			Assert.Same(Shown(panel), panel.transform.Find("RearQuadPDF").GetComponent<Renderer>().material.mainTexture);
			Assert.Equal(new Vector3(16, 8, 1).ToString(), panel.transform.localScale.ToString());
		}

		[Fact]
		public void AnObjModelIsFetchedBuiltAndSized()
		{
			Picked(InRoom(), Media.Obj(Path.Combine(Files + "-input", "model")), 3);
			var model = Content<OBJPlayerSettings>(1, 34, c => c.mySourceFile = "model.obj");
			Until(() => model.gameObject.GetComponentsInChildren<MeshFilter>().Length == 1);
			Assert.True(File.Exists(LoginSystem.Settings.propsLocal + lab.ID + "/OBJs/model/model.mtl"));
			MeshFilter mesh = model.gameObject.GetComponentsInChildren<MeshFilter>()[0];
			// The built mesh is sized so that its renderer's bounds are 6 units tall.
			Assert.Equal(6f, mesh.GetComponent<Renderer>().bounds.size.y, 3);
		}
	}
}
