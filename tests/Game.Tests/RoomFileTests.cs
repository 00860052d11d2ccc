/*
 * Drives the room card's file features end to end: adding photos, 360 photos, PDFs and OBJ
 * folders, downloading and listing a room's existing files, editing descriptions and deleting.
 * Each test opens the card through OnCard, which logs in, opens the room and waits for its
 * downloads. It then triggers a picker or a row button and polls with Until or Settle. Assertions
 * check both sides of each transfer: the backend's Db tables and Files tree, and the room's local
 * cache folder in Local.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Backend;
using Host;
using Jallator.LoginSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
	public class RoomFileTests
	{
		/// <summary>
		/// Set by OnCard through its out parameters, so Local and any lookup of lab only work after
		/// OnCard has run.
		/// </summary>
		Account me;
		Room lab;
		/// <summary>
		/// The room's local cache folder, built from the props path plus the room ID. For example,
		/// room 7 gives ".../7/". It dereferences lab, so it fails if read before OnCard.
		/// </summary>
		string Local { get { return LoginSystem.Settings.propsLocal + lab.ID + "/"; } }
		/// <summary>
		/// A sibling of the file-server root where source media are written before being picked, so
		/// picked files never start inside the served tree.
		/// </summary>
		string Input { get { return Files + "-input"; } }

		/// <summary>
		/// Stores the account and room in the fields. rows runs against the backend tables after
		/// the room exists and before its card opens, so a test can put files on the server first.
		/// </summary>
		FirstScene OnCard(string permission = "Owner", System.Action<Tables> rows = null)
		{
			return World.OnCard(out me, out lab, permission, rows);
		}

		/// <summary>
		/// Every file row on the card carries this tag. FindGameObjectsWithTag returns only active
		/// objects.
		/// </summary>
		static GameObject[] Rows() { return GameObject.FindGameObjectsWithTag("Temporary File Button"); }
		static string Description(GameObject row) { return row.transform.FindDeepChild("Text").GetComponent<Text>().text; }

		/// <summary>
		/// fileType must be set before the button fires, because it decides where the picked file
		/// goes. Here 0 is a photo, 1 a 360 photo, 2 a PDF and 3 an OBJ folder.
		/// </summary>
		public static void Pick(FirstScene s, string path, int fileType)
		{
			s.Edits.fileType = fileType;
			ImageAndVideoPicker.AndroidPicker.NextImagePath = path;
			s.CreateRoom.onPickImageButton();
		}

		[Fact]
		public void PhotosFromTheGalleryAreShrunkRegisteredZippedAndUploaded()
		{
			FirstScene s = OnCard();
			// Set before JPGFile, which is then expected to open the editor's multi-select gallery
			// rather than the device picker.
			EngineLoop.IsEditor = true;
			var gallery = s.Gallery.editorGalleryMulti;
			// Builds two gallery items in the shape the click handler reads: a "Selected" child
			// and an "Image" RawImage. Their textures are 40x30 and 60x30.
			for (int i = 0; i < 2; i++)
			{
				var item = new GameObject("Container" + i);
				item.transform.SetParent(gallery.dialog.transform, false);
				new GameObject("Selected").transform.SetParent(item.transform, false);
				var image = new GameObject("Image");
				image.transform.SetParent(item.transform, false);
				var texture = new Texture2D(2, 2);
				texture.LoadImage(Media.Jpg(40 + i * 20, 30));
				image.AddComponent<RawImage>().texture = texture;
			}
			s.Edits.JPGFile();
			Assert.True(gallery.gameObject.activeSelf);
			foreach (Transform item in gallery.dialog.transform) gallery.OnGalleryItemClicked(item.gameObject);
			gallery.OnSubmitButtonClicked();
			Until(() => Db.Files.Count == 2);
			// Type 0 marks plain photos.
			Assert.All(Db.Files, f => Assert.Equal(0, f.Type));
			string thumb = Path.Combine(Local, "Photos", "Thumbnails", Db.Files[0].Filename);
			var t = new Texture2D(2, 2);
			t.LoadImage(File.ReadAllBytes(thumb));
			// The thumbnail is scaled to 512 pixels high even though each source is only 30 pixels
			// tall.
			Assert.Equal(512, t.height);
			string zip = Path.Combine(Files, "rooms", lab.ID.ToString(), "Photos", "zipfile.zip");
			Assert.True(File.Exists(zip));
			// Two photos and their two thumbnails give four .jpg entries.
			Assert.Equal(4, ZipFile.OpenRead(zip).Entries.Count(e => e.Name.EndsWith(".jpg")));
			// The 360 button opens the same picker, and its submit uploads the Photos folder's zip as well.
			File.Delete(zip);
			s.Edits.ThreeSixtyFile();
			gallery.OnSubmitButtonClicked();
			// The card coming back with the wait window gone marks the end of the upload.
			Until(() => Shown(s.Card) && !Shown(s.Wait));
			Assert.True(File.Exists(zip));
			Assert.Empty(EngineLoop.Errors);
			// The gallery's own images are left to it.
			Assert.All(gallery.dialog.GetComponentsInChildren<RawImage>(true), r => Assert.True(r.texture != null));
		}

		[Fact]
		public void APickedPhotoIsTurnedByItsExifAndRegistered()
		{
			// An earlier scene's room window is gone once this one loads, and hears no more picks.
			Start();
			FirstScene s = OnCard();
			// EXIF orientation 6 asks for a 90-degree turn, so the 60x20 source ends up taller
			// than wide. That is what the thumbnail check below relies on.
			string photo = Media.Write(Input, "tall.jpg", Media.WithOrientation(Media.Jpg(60, 20), 6));
			Pick(s, photo, 0);
			Until(() => Db.Files.Count == 1);
			// Filename and thumbnail name keep the source name. Filepath is the server-relative
			// Photos folder with a trailing slash.
			Assert.Equal(new object[] { "tall.jpg", "tall.jpg", "rooms/" + lab.ID + "/Photos/" }, new object[] { Db.Files[0].Filename, Db.Files[0].ThumbnailFilename, Db.Files[0].Filepath });
			Assert.True(File.Exists(Path.Combine(Local, "Photos", "tall.jpg")));
			var t = new Texture2D(2, 2);
			t.LoadImage(File.ReadAllBytes(Path.Combine(Local, "Photos", "Thumbnails", "tall.jpg")));
			Assert.True(t.width < t.height);
			// The same photo added again replaces the local copy.
			Pick(s, photo, 0);
			// A second pick adds a second row rather than updating the first. Settle then confirms
			// no third row follows.
			Until(() => Db.Files.Count == 2);
			Settle();
			Assert.Equal(2, Db.Files.Count);
			Assert.Empty(EngineLoop.Errors);
		}

		[Fact]
		public void APicked360PhotoGoesToItsOwnFolder()
		{
			FirstScene s = OnCard();
			Pick(s, Media.Write(Input, "pano.jpg", Media.Jpg(80, 40)), 1);
			Until(() => Db.Files.Count == 1);
			// Type 1 sends the file to Photos360 rather than Photos.
			Assert.Equal(1, Db.Files[0].Type);
			Assert.True(File.Exists(Path.Combine(Local, "Photos360", "Thumbnails", "pano.jpg")));
		}

		[Fact]
		public void APdfGetsAPageRowAndThumbnailPerPage()
		{
			FirstScene s = OnCard();
			// The apostrophe in the file name checks that such names survive the row insert and
			// file paths.
			Pick(s, Media.Write(Input, "o'brien.pdf", Media.Pdf(2)), 2);
			Until(() => Db.Files.Count == 2);
			// One row per page, numbered from 1.
			Assert.Equal(new[] { 1, 2 }, Db.Files.Select(f => f.PageNumber));
			// The description is the name without its extension, a newline, then "Page N". The
			// thumbnail name appends the page number before ".jpg".
			Assert.Equal("o'brien\nPage 2", Db.Files[1].FileDescription);
			Assert.Equal("o'brien2.jpg", Db.Files[1].ThumbnailFilename);
			Assert.True(File.Exists(Path.Combine(Local, "PDFs", "o'brien.pdf")));
			var page = new Texture2D(2, 2);
			page.LoadImage(File.ReadAllBytes(Path.Combine(Local, "PDFs", "Thumbnails", "o'brien1.jpg")));
			// Each page renders to a 200x100 thumbnail.
			Assert.Equal(new[] { 200, 100 }, new[] { page.width, page.height });
		}

		/// <summary>
		/// One case within the limits, one with too many files, and one just one byte over the size
		/// limit in the message.
		/// </summary>
		[Theory]
		[InlineData(0, 0, null)]
		[InlineData(18, 0, "Error: OBJ must be less than 20 files and 4 Directories")]
		[InlineData(0, 15000001, "Error: Combined files in OBJ folder must be less than 15000000 bytes")]
		public void AnObjFolderIsCopiedWithinItsLimits(int extraFiles, int bigBytes, string warning)
		{
			FirstScene s = OnCard();
			string obj = Media.Obj(Path.Combine(Input, "model"), extraFiles, bigBytes);
			// A file two folders down goes with the model.
			Media.Write(Path.Combine(Input, "model", "maps", "hi"), "skin.txt", new byte[] { 1 });
			Pick(s, obj, 3);
			Settle();
			// A row is registered only when the folder is accepted. On rejection the warning
			// panel's first child holds the exact message.
			Assert.Equal(warning == null ? 1 : 0, Db.Files.Count);
			Assert.Equal(warning != null, s.Edits.warningOBJ.activeSelf);
			if (warning != null) Assert.Equal(warning, s.Edits.warningOBJ.transform.GetChild(0).GetComponent<Text>().text);
			else Assert.True(File.Exists(Path.Combine(Local, "OBJs", "model", "model.obj")) && File.Exists(Path.Combine(Local, "OBJs", "model", "maps", "hi", "skin.txt")));
		}

		/// <summary>The room's photos as the server holds them: the zip, and one row in the table.</summary>
		static void PhotoOnServer(Tables db)
		{
			// Reads the first room, so it must run after the room exists; OnCard invokes rows only
			// after creating it.
			Room lab = db.Rooms[0];
			string folder = Path.Combine(Files, "rooms", lab.ID.ToString(), "Photos");
			Directory.CreateDirectory(folder);
			// The using block disposes the archive, which writes it out completely before the app
			// downloads it.
			using (ZipArchive zip = ZipFile.Open(Path.Combine(folder, "zipfile.zip"), ZipArchiveMode.Create))
			{
				foreach (string entry in new[] { "desk.jpg", "Thumbnails/desk.jpg" })
					using (Stream e = zip.CreateEntry(entry).Open()) e.Write(Media.Jpg(4, 4));
			}
			// No FileDescription is set, which is why the card later shows the "Empty description
			// for : desk" placeholder.
			db.Files.Add(new FileRow { ID = db.NextID(), RoomID = lab.ID, Filename = "desk.jpg", ThumbnailFilename = "desk.jpg", ThumbnailFilepath = "rooms/" + lab.ID + "/Photos/Thumbnails/" });
		}

		[Fact]
		public void TheCardDownloadsTheRoomsFilesAndListsThem()
		{
			// Opening the card downloads the Photos zip and unpacks it into the local cache.
			FirstScene s = OnCard(rows: PhotoOnServer);
			Assert.True(File.Exists(Path.Combine(Local, "Photos", "desk.jpg")));
			GameObject row = Rows().Single();
			Assert.Equal("desk.jpg", row.transform.FindDeepChild("File Name Text").GetComponent<Text>().text);
			// The placeholder is built from the file name without its extension.
			Assert.Equal("Empty description for : desk", Description(row));
			Assert.NotNull(row.transform.FindDeepChild("Thumb Image").GetComponent<Image>().sprite);
			Assert.True(s.Card.addFileButton.activeSelf);
		}

		[Fact]
		public void AttendeesSeeNoEditingAndAnEmptyRoomHidesTheContentLabel()
		{
			// Attendee permission with no files: no edit controls and no content label.
			FirstScene s = OnCard("Attendee");
			Assert.False(s.Card.addFileButton.activeSelf || Part<Button>(s.Card, "editRoomButton").gameObject.activeSelf);
			Assert.False(Part<RectTransform>(s.Card, "ContentLabel").gameObject.activeSelf);
		}

		[Fact]
		public void AnEditedDescriptionIsSavedOnlyWhenChanged()
		{
			FirstScene s = OnCard(rows: PhotoOnServer);
			// EditMode exposes each row's description input.
			s.Edits.EditMode();
			InputField input = Rows().Single().transform.FindDeepChild("FileDescriptionInput").GetComponent<InputField>();
			Assert.Equal("Empty description for : desk", input.text);
			// Ending the edit with the placeholder unchanged writes nothing, so the stored
			// description stays empty.
			input.onEndEdit.Invoke(input.text);
			Settle();
			Assert.Equal("", Db.Files[0].FileDescription);
			input.text = "the desk";
			input.onEndEdit.Invoke(input.text);
			Until(() => Db.Files[0].FileDescription == "the desk");
		}

		[Fact]
		public void DeletingAFileRemovesItsRowAndThumbnail()
		{
			FirstScene s = OnCard(rows: PhotoOnServer);
			// The thumbnail is placed loose on the file server, because PhotoOnServer only packed
			// it inside the zip. Deleting must remove this copy.
			string thumb = Media.Write(Path.Combine(Files, "rooms", lab.ID.ToString(), "Photos", "Thumbnails"), "desk.jpg", Media.Jpg(4, 4));
			Rows().Single().transform.FindDeepChild("Delete").GetComponent<Button>().onClick.Invoke();
			Until(() => Db.Files.Count == 0);
			Assert.False(File.Exists(thumb));
		}
	}
}
