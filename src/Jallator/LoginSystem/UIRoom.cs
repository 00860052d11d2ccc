/*
 * Drives a room-creation panel and holds static helpers that import media into per-room local
 * folders. OnStart resolves the message box and hooks the two room events and the register button;
 * CreateRoomUsingFields checks the inputs and hands them to LoginSystem.CreateRoom, after which
 * OnRoomCreated swaps this panel for the zoom panel or OnFailedToCreateRoom shows a message and
 * reopens it. The static helpers read the room ID from PlayerPrefs and write under
 * propsLocal/roomID, so that key decides the target folder. Images get a main copy plus a
 * thumbnail, 512 pixels high by default; PDFs and OBJ folders are copied with a fixed icon, and
 * the import helpers return the thumbnail path on success.
 */
using System;
using System.Collections;
using System.IO;
using Jallator;
using Jallator.UIWidgets;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ImageAndVideoPicker;
using ExifLib;


namespace Jallator.LoginSystem
{
	public class UIRoom : UIWidget
	{
		[Header("Room Reference")]
		[SerializeField]
		private InputField roomname;
		[SerializeField]
		private InputField roomDescription;
		[SerializeField]
		private Toggle isPublic;
		[SerializeField]
		private Button register;
		[SerializeField]
		private UIPleaseWait errorWindow;
		[SerializeField]
		private Text errorWindowText;
		public UIPleaseWait waitForItWindow;
		/// <summary>
		/// Resolved by name in OnStart; OnFailedToCreateRoom needs it, so it stays null if setup
		/// stopped early.
		/// </summary>
		private MessageBox messageBox;
		/// <summary>
		/// Target of the CreateRoom call; must be assigned in the inspector because OnStart does
		/// not check it.
		/// </summary>
		public LoginSystem myLoginSystem;
		/// <summary>
		/// Shows validation hints from CreateRoomUsingFields.
		/// </summary>
		public Text placeholderText;
		private string log;


		/// <summary>
		/// Shown after a room is created, replacing this panel.
		/// </summary>
		public UIRoomZoom myRoomZoom;
		/// <summary>
		/// Its caption text, not its index, is stored and sent as the base room.
		/// </summary>
		public Dropdown baseRoom;
		private string m_LabelContent;
		public MessageBox messageWindow;
		private string myfile = "test";

		/// <summary>
		/// Stops at the first missing dependency, leaving the events and button unhooked, so the
		/// panel then does nothing on click.
		/// </summary>
		protected override void OnStart()
		{
			base.OnStart();
			if (LoginSystem.Settings == null)
			{
				return;
			}
			// Only the room name field is checked here; the other serialized references are used
			// without checks.
			if (this.roomname == null)
			{
				LoginSystem.logger.LogError("[UIRoom] Please assign all fields in the inspector.");
				return;
			}
			this.messageBox = UIUtility.Find<MessageBox>(LoginSystem.Settings.messageBoxWindow);
			if (this.messageBox == null)
			{
				LoginSystem.logger.LogError("[UIRoom] No message box found with name " + LoginSystem.Settings.messageBoxWindow + "!");
				return;
			}
			// OnRoomCreated and OnFailedToCreateRoom run only when events with these names fire.
			EventHandler.Register("OnFailedToCreateRoom", new Action(this.OnFailedToCreateRoom));
			EventHandler.Register("OnRoomCreated", new Action(this.OnRoomCreated));
			this.register.onClick.AddListener(new UnityAction(this.CreateRoomUsingFields));
		}

		/// <summary>
		/// Open the Creat Room Panel when this is called.
		/// </summary>
		public override void Show()
		{
			// Clears only the name; the description and toggle keep their previous values between
			// openings.
			this.roomname.text = string.Empty;
			base.Show();
		}

		/// <summary>
		/// Creates the new room on the server from the entered fields.
		/// </summary>
		public void CreateRoomUsingFields()
		{
			// An empty name is reported in red in the placeholder and nothing is sent.
			if ((roomname.text == null) || (roomname.text == String.Empty))
			{
				placeholderText.text = "Please try another room name";
				placeholderText.color = Color.red;
				return;
			}

			// Names containing a double asterisk are rejected with the same hint.
			if (roomname.text.Contains("**"))
			{
				placeholderText.text = "Please try another room name";
				return;
			}

			// The hint is written into the description field itself, so that field is no longer
			// empty on the next click.
			if ((roomDescription.text == null) || (roomDescription.text == String.Empty))
			{
				roomDescription.text = "Please try another description";
				return;
			}

			if (roomname.text.Contains("**"))
			{
				placeholderText.text = "Please try another room name";
				return;
			}


			// The toggle maps to the string Public or Private; the initial value is always
			// replaced.
			string checkedCube = "Null";
			if (isPublic.isOn)
			{
				Debug.Log("public checked");
				checkedCube = "Public";
			}
			else
			{
				Debug.Log("not checkedchecked");
				checkedCube = "Private";
			}

			Debug.Log("Creating with :" + roomname.text + "baseRoom" + baseRoom.captionText);

			// The base room caption is saved under the settings key before the request is made.
			PlayerPrefs.SetString(LoginSystem.Settings.baseRoom, baseRoom.captionText.text);

			// The account ID is read as an int from PlayerPrefs, which yields 0 if the key was
			// never set.
			myLoginSystem.CreateRoom(roomname.text, roomDescription.text, PlayerPrefs.GetInt(LoginSystem.Settings.accountID), checkedCube, baseRoom.captionText.text);
		}
		/// <summary>
		/// Closes this panel first, then opens the zoom panel.
		/// </summary>
		void OnRoomCreated(){
			Close();
			Debug.Log("Publc Private" + PlayerPrefs.GetInt(LoginSystem.Settings.publicPrivate));

				myRoomZoom.Show();

		}

		/// <summary>
		/// Both windows close as soon as BrowseImage returns, without waiting for the user to pick
		/// an image.
		/// </summary>
		public void PickPictures(){

			waitForItWindow.Show();

			AndroidPicker.BrowseImage (false, 1, 1);

			Close();
			waitForItWindow.Close();
		}

		/// <summary>
		/// Posts the room name and the stored account key to GetRoomID.php, waits frame by frame
		/// until the request finishes, then stores the returned ID and the name in PlayerPrefs and
		/// runs doLast.
		/// </summary>
		private IEnumerator GetRoomID(float waitTime, System.Action doLast, string roomName)
		{
			WWWForm newForm = new WWWForm();
			newForm.AddField("roomname", roomName);
			newForm.AddField("accountID", PlayerPrefs.GetString(LoginSystem.Settings.accountKey));
			WWW w = new WWW(LoginSystem.Settings.serverAddress + "/GetRoomID.php",newForm);
			while (!w.isDone)
			{
				yield return new WaitForEndOfFrame();
			}
			// An error is only logged; the response is still parsed, and int.Parse throws if the
			// trimmed text is not an integer, in which case doLast never runs.
			if (w.error != null)
			{
				Debug.LogError(w.error);
			}
			PlayerPrefs.SetInt(LoginSystem.Settings.roomID, int.Parse(w.text.Trim()));
			PlayerPrefs.SetString(LoginSystem.Settings.roomName, roomName);

			doLast();
		}

		private void PickandUpload(){
		}



		/// <summary>
		/// If the server action to add a room fails, display a message to the player.
		/// </summary>
		private void OnFailedToCreateRoom()
		{
			// The callback reopens this panel whatever the result, and the panel is closed right
			// after the box appears.
			this.messageBox.Show(LoginSystem.Settings.createRoomFailed, delegate(string result)
			{
				this.Show();
			}, new string[]
			{
				"OK"
			});
			base.Close();
		}

		/**********************************************Test Uploading the Files***********************************/


		/// <summary>
		/// Return the picture path and texture
		/// </summary>
		/// <param name="imgPath"></param>
		/// <param name="tex"></param>
		public static void OnImageLoad(string imgPath,Texture2D tex, ImageOrientation imgOrientation)
		{
			Debug.Log("Image Location : "+imgPath);
		}

		/// <summary>
		/// Return the video path
		/// </summary>
		/// <param name="vidPath"></param>
		public static void OnVideoSelect(string vidPath) {
			Debug.Log("Video Location : "+vidPath);
			Handheld.PlayFullScreenMovie("file://" + vidPath, Color.blue, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFill);
		}

		/// <summary>
		/// Return the If any kind of error occurs.
		/// </summary>
		/// <param name="errorMsg"></param>
		public static void OnError(string errorMsg) {
			Debug.Log("Error : "+errorMsg);
		}

		/// <summary>
		/// If Cancel by user.
		/// </summary>
		public static void OnCancel() {
			Debug.Log("Cancel by user");
		}

		/// <summary>
		/// Press the pick image button.
		/// </summary>
		public void onPickImageButton() {
			// set full image as return image.
			// 1st bool is true means if image resolution is higher then your device resolution then it will resize image according to max image size u want.
			// 2nd and 3rd is for maxHeight and maxWidth reolution that you need for output.
			AndroidPicker.BrowseImage(false, 1, 1);
		}


		/// <summary>
		/// Keeps only the text after the last slash or backslash, dropping one separator per pass
		/// with forward slashes first: C:\a/b\c.jpg gives b\c.jpg and then c.jpg. Null yields the
		/// literal NullString.
		/// </summary>
		public static string GetFileName(string Instring){
			if (Instring == null)
				Instring = "NullString";
			else if(Instring.Contains("/")||Instring.Contains(@"\")){


				while(Instring.Contains("/")||Instring.Contains(@"\")){



				if(Instring.Contains("/"))
					Instring = Instring.Substring(Instring.IndexOf("/") + 1);
				else
					Instring = Instring.Substring(Instring.IndexOf(@"\") + 1);
				}
			}
			return Instring;
		}

		/**********************************************Image Resizing***********************************/

		/// <summary>
		/// Reduces the size of the pictures and types of assets that we receive by various methods.
		/// </summary>
		/// <returns>The files.</returns>
		/// <param name="item">Item.</param>
		public static string ReduceFiles(string item){

			// smaller is target height over current height; a 3000 by 4000 image gives 2048/4000 =
			// 0.512 and a new width of 1536, keeping the aspect ratio.
			float smaller;
			var maxSize = 2048;
			var thumbSize = 512;
			int newX;
			string shortFileName = GetFileName(item);
			JpegInfo jpegInfo;

			// Both start as 2 by 2 placeholders; LoadImage replaces their size and format with the
			// decoded image.
			Texture2D texMain = new Texture2D(2, 2, TextureFormat.PVRTC_RGB4, true);
			Texture2D texOrn = new Texture2D(2, 2, TextureFormat.PVRTC_RGB4, true);

			byte[] read_file = System.IO.File.ReadAllBytes(item);

			// The EXIF block is read from the raw bytes to find the camera orientation.
			jpegInfo = ExifReader.ReadJpeg(read_file, item);

			texOrn.LoadImage(read_file);
			texOrn.Apply();
			// Only the TopRight orientation is corrected, by rotateTexture, which swaps width and
			// height.
			if (jpegInfo.Orientation.ToString().Contains("TopRight"))
				{


				texOrn = rotateTexture (texOrn);
				texOrn.Apply ();
				texMain = texOrn;
			} else {
				texMain = texOrn;
			}

			smaller = (float)maxSize/(float)texMain.height;
			newX = (int)((float)texMain.width * smaller);
			texMain.Apply();

			Debug.Log(item + " Mips " + texMain.mipmapCount);
			// The main image is downscaled to 2048 high only when the file exceeds 1,000,000 bytes
			// and is taller than 2048.
			if (new System.IO.FileInfo(item).Length > 1000000 && smaller < 1f)
				TextureScale.Bilinear(texMain, newX, maxSize);

			// Target is propsLocal/roomID/photosLocal with the thumbnail folder inside it; an
			// unset room ID reads as 0.
			string typeFolder = Path.Combine(LoginSystem.Settings.propsLocal, PlayerPrefs.GetInt(LoginSystem.Settings.roomID).ToString() + "/");

			typeFolder = Path.Combine(typeFolder, LoginSystem.Settings.photosLocal);
			var thumbFolder = Path.Combine(typeFolder, LoginSystem.Settings.thumbNailDirectoryName);
			//place main pic in applications/props/room#/photos/
			Debug.Log("In REduce Files:  "+item);
			if (!System.IO.Directory.Exists (typeFolder))
			{
				Debug.Log("creating :"+typeFolder);
				System.IO.Directory.CreateDirectory(typeFolder);
				Debug.Log("creating :"+typeFolder);
			}
			Debug.Log("In REduce Files:  "+item);
			//place thumbnailpics in applications/props/room#/photos/thumbnail/
			if (!System.IO.Directory.Exists (thumbFolder))
			{
				System.IO.Directory.CreateDirectory(thumbFolder);
				Debug.Log("creating :" + thumbFolder);
			}

			// A locked destination means the main image is silently not written.
			if (FileLocked.IsFileLocked (System.IO.Path.Combine (typeFolder, shortFileName))) {
			}
			else {
				Debug.Log(item + " Mips " + texMain.mipmapCount);

					// Large files are re-encoded from the texture as JPG; smaller ones are copied
					// byte for byte, overwriting any earlier copy.
					if (new System.IO.FileInfo(item).Length > 1000000)
						System.IO.File.WriteAllBytes (System.IO.Path.Combine (typeFolder, shortFileName), texMain.EncodeToJPG ());
					else
						System.IO.File.Copy (item, System.IO.Path.Combine (typeFolder, shortFileName), true);


			}


			// The thumbnail scale uses the height after any main resize: a 1536 by 2048 texture
			// gives 0.25 and 384 by 512.
			smaller = (float)thumbSize/(float)texMain.height;
			newX = (int)((float)texMain.width * smaller);
			TextureScale.Bilinear(texMain, newX, thumbSize);
			Debug.Log("here : " + System.IO.Path.Combine(thumbFolder, shortFileName));
			// An existing locked thumbnail is left as is; otherwise it is written or overwritten.
			if ((System.IO.File.Exists(System.IO.Path.Combine(thumbFolder, shortFileName)))&&(FileLocked.IsFileLocked (System.IO.Path.Combine (thumbFolder, shortFileName)))) {
				Debug.Log("Blocked");
			}
			else
			System.IO.File.WriteAllBytes (System.IO.Path.Combine (thumbFolder, shortFileName), texMain.EncodeToJPG ());
			Debug.Log("there");

			Destroy(texMain);
			Resources.UnloadUnusedAssets();

			// it's going to happen, 100% certain, so now is a good time
			System.GC.Collect();
			// Returns the thumbnail path, not the main image path.
			return System.IO.Path.Combine (thumbFolder, shortFileName);
		}

		/// <summary>
		/// Reduces the size of the pictures and types of assets that we receive by various methods.
		/// Lets you set the thumbnail and main picture sizes.
		/// </summary>
		/// <returns>The files.</returns>
		/// <param name="item">Item.</param>
		public static string ReduceFiles(string item, int thumbSize, int mainSize, bool onlyThumb){

			// Unlike the first overload, no EXIF orientation is applied and the main image is
			// re-encoded rather than copied when written.
			float smaller;
			var newMainSize = mainSize;
			var newThumbSize = thumbSize;
			int newX;
			string shortFileName = GetFileName(item);

			Texture2D texMain = new Texture2D(2, 2, TextureFormat.PVRTC_RGB4, true);

			texMain.LoadImage(System.IO.File.ReadAllBytes(item));

			smaller = (float)newMainSize/(float)texMain.height;
			newX = (int)((float)texMain.width * smaller);
			texMain.Apply();
			// More than 10 mip levels means the longer side is at least 1024 pixels; the resize
			// also needs the image to be taller than mainSize.
			if (texMain.mipmapCount > 10 &&  smaller < 1f)
				TextureScale.Bilinear(texMain, newX, newMainSize);

			string typeFolder = Path.Combine(LoginSystem.Settings.propsLocal, PlayerPrefs.GetInt(LoginSystem.Settings.roomID).ToString() + "/");
			typeFolder = Path.Combine(typeFolder, LoginSystem.Settings.photosLocal);
			var thumbFolder = Path.Combine(typeFolder, LoginSystem.Settings.thumbNailDirectoryName);

			Debug.Log("In REduce Files:  "+item);
			if (!System.IO.Directory.Exists (typeFolder))
			{
				Debug.Log("creating :"+typeFolder);
				System.IO.Directory.CreateDirectory(typeFolder);
				Debug.Log("creating :"+typeFolder);
			}
			Debug.Log("In REduce Files:  "+item);
			if (!System.IO.Directory.Exists (thumbFolder))
			{
				System.IO.Directory.CreateDirectory(thumbFolder);
				Debug.Log("creating :"+thumbFolder);
			}


			// With onlyThumb set, only the thumbnail is produced; the main file is neither written
			// nor checked.
			if (onlyThumb==false){
				if (FileLocked.IsFileLocked (System.IO.Path.Combine (typeFolder, shortFileName))) {
				} else
					System.IO.File.WriteAllBytes (System.IO.Path.Combine (typeFolder, shortFileName), texMain.EncodeToJPG ());
			}
			// The thumbnail is scaled from the possibly already reduced texture to thumbSize high.
			smaller = (float)thumbSize/(float)texMain.height;
			newX = (int)((float)texMain.width * smaller);
			TextureScale.Bilinear(texMain, newX, thumbSize);
			Debug.Log("here : " + System.IO.Path.Combine(thumbFolder, shortFileName));
			if (FileLocked.IsFileLocked (System.IO.Path.Combine (thumbFolder, shortFileName)))
			{}
			else
				System.IO.File.WriteAllBytes (System.IO.Path.Combine (thumbFolder, shortFileName), texMain.EncodeToJPG ());
			Debug.Log("there");
			Destroy(texMain);
			Resources.UnloadUnusedAssets();

			// it's going to happen, 100% certain, so now is a good time
			System.GC.Collect();

			return System.IO.Path.Combine (thumbFolder, shortFileName);
		}


		/// <returns>The files.</returns>
		/// <param name="item">Item.</param>
		public static string ReduceFiles(UnityEngine.Texture2D image, string subDirectory, string shortFileName){

			// Works on a texture already in memory; subDirectory is used only to label the EXIF
			// read.
			float smaller;
			var maxSize = 2048;
			var thumbSize = 512;
			int newX;
			ExifLib.JpegInfo jpegInfo;

			Texture2D texMain = new Texture2D(2, 2, TextureFormat.PVRTC_RGB4, true);

			// Encoding to JPG first gives ExifReader bytes to parse; the same bytes are loaded
			// back into the caller's texture.
			byte[] read_file = image.EncodeToJPG();

			jpegInfo = ExifReader.ReadJpeg(read_file, subDirectory + "/" + shortFileName);

			image.LoadImage(read_file);
			image.Apply();
			// On TopRight a new rotated texture is made; otherwise texMain is the caller's texture
			// itself.
			if (jpegInfo.Orientation.ToString().Contains("TopRight"))
			{


				texMain = rotateTexture (image);
				texMain.Apply ();
			} else {
				texMain = image;
			}
			texMain.Apply();
			smaller = (float)maxSize/(float)texMain.height;
			newX = (int)((float)texMain.width * smaller);
			// Same mip and height test as the overload above, here against 2048.
			if (texMain.mipmapCount > 10 &&  smaller < 1f)
				TextureScale.Bilinear(texMain, newX, maxSize);

			string typeFolder = Path.Combine(LoginSystem.Settings.propsLocal, PlayerPrefs.GetInt(LoginSystem.Settings.roomID).ToString() + "/");
			typeFolder = Path.Combine(typeFolder, LoginSystem.Settings.photosLocal);
			var thumbFolder = Path.Combine(typeFolder, LoginSystem.Settings.thumbNailDirectoryName);
			//place main pic in applications/props/room#/photos/
			Debug.Log("In REduce Files:  "+shortFileName);
			if (!System.IO.Directory.Exists (typeFolder))
			{
				Debug.Log("creating :"+typeFolder);
				System.IO.Directory.CreateDirectory(typeFolder);
				Debug.Log("creating :"+typeFolder);
			}
			Debug.Log("In REduce Files:  "+shortFileName);
			//place thumbnailpics in applications/props/room#/photos/thumbnail/
			if (!System.IO.Directory.Exists (thumbFolder))
			{
				System.IO.Directory.CreateDirectory(thumbFolder);
				Debug.Log("creating :"+thumbFolder);
			}

			if (FileLocked.IsFileLocked (System.IO.Path.Combine (typeFolder, shortFileName))) {
			}
			else {
				System.IO.File.WriteAllBytes (System.IO.Path.Combine (typeFolder, shortFileName), texMain.EncodeToJPG ());
			}


			smaller = (float)thumbSize/(float)texMain.height;
			newX = (int)((float)texMain.width * smaller);
			// When no rotation happened this resizes the caller's texture, so it is left at
			// thumbnail size after the call.
			TextureScale.Bilinear(texMain, newX, thumbSize);
			Debug.Log("here : " + System.IO.Path.Combine(thumbFolder, shortFileName));
			if (FileLocked.IsFileLocked (System.IO.Path.Combine (thumbFolder, shortFileName))) {
			}
			else
				System.IO.File.WriteAllBytes (System.IO.Path.Combine (thumbFolder, shortFileName), texMain.EncodeToJPG ());
			Debug.Log("there");

			// Only a texture made here is destroyed; the caller's image stays usable.
			if (texMain != image) Destroy(texMain);
			Resources.UnloadUnusedAssets();

			// it's going to happen, 100% certain, so now is a good time
			System.GC.Collect();
			// Returns the thumbnail path under the room's photos folder.
			return System.IO.Path.Combine (thumbFolder, shortFileName);
		}

		/// <summary>
		/// Reduces the size of the pictures and types of assets that we receive by various methods.
		/// </summary>
		/// <returns>The files.</returns>
		/// <param name="item">Item.</param>
		public static string Reduce360Files(string item){

			float smaller;
			var maxSize = 2048;
			var thumbSize = 512;
			int newX;
			string shortFileName = GetFileName(item);
			// Created with the default 4 by 4 constructor; LoadImage gives it the decoded size.
			Texture2D texMain = new Texture2D(4, 4);
			texMain.LoadImage(System.IO.File.ReadAllBytes(item));

			smaller = (float)maxSize/(float)texMain.height;
			newX = (int)((float)texMain.width * smaller);
			// Always rescaled to 2048 high, so an image shorter than 2048 is enlarged: 1000 high
			// gives a factor of 2.048.
			TextureScale.Bilinear(texMain, newX, maxSize);

			// 360 images go under propsLocal/roomID/photos360MonoLocal.
			string typeFolder = Path.Combine(LoginSystem.Settings.propsLocal, PlayerPrefs.GetInt(LoginSystem.Settings.roomID).ToString());
			typeFolder = Path.Combine(typeFolder, LoginSystem.Settings.photos360MonoLocal);
			var thumbFolder = Path.Combine(typeFolder, LoginSystem.Settings.thumbNailDirectoryName);

			Debug.Log("In REduce Files:  "+item);
			if (!System.IO.Directory.Exists (typeFolder))
			{
				Debug.Log("creating :"+typeFolder);
				System.IO.Directory.CreateDirectory(typeFolder);
				Debug.Log("creating :"+typeFolder);
			}
			Debug.Log("In REduce Files:  "+item);
			if (!System.IO.Directory.Exists (thumbFolder))
			{
				System.IO.Directory.CreateDirectory(thumbFolder);
				Debug.Log("creating :"+thumbFolder);
			}
			// Main and thumbnail writes are each skipped when their file is locked.
			if (FileLocked.IsFileLocked (System.IO.Path.Combine (typeFolder, shortFileName))) {
			}
			else
				System.IO.File.WriteAllBytes (System.IO.Path.Combine (typeFolder, shortFileName), texMain.EncodeToJPG ());

			smaller = (float)thumbSize/(float)texMain.height;
			newX = (int)((float)texMain.width * smaller);
			TextureScale.Bilinear(texMain, newX, thumbSize);
			if (FileLocked.IsFileLocked (System.IO.Path.Combine (thumbFolder, shortFileName)))
			{}
			else
				System.IO.File.WriteAllBytes (System.IO.Path.Combine (thumbFolder, shortFileName), texMain.EncodeToJPG ());
			Destroy(texMain);
			Resources.UnloadUnusedAssets();

			// it's going to happen, 100% certain, so now is a good time
			System.GC.Collect();
			return System.IO.Path.Combine (thumbFolder, shortFileName);
		}

		/// <summary>
		/// Copies a pdf into the room's pdf folder and gives it a standard thumbnail, so frame updates
		/// are not locked up by rendering one.
		/// </summary>
		/// <returns>The pdf.</returns>
		/// <param name="item">Item.</param>
		public static string CopyPDF(string item){

			float smaller;
			var maxSize = 64;
			int newX;

			string shortFileName = GetFileName(item);

			// A texture loaded from Resources serves as the thumbnail for every PDF; no page is
			// rendered.
			Texture2D texMain = Resources.Load("Banana") as Texture2D;

			string typeFolder = Path.Combine(LoginSystem.Settings.propsLocal, PlayerPrefs.GetInt(LoginSystem.Settings.roomID).ToString());
			typeFolder = Path.Combine(typeFolder, LoginSystem.Settings.pdfsLocal);
			var thumbFolder = Path.Combine(typeFolder, LoginSystem.Settings.thumbNailDirectoryName);
			Debug.Log("In REduce Files:  "+item);
			if (!System.IO.Directory.Exists (typeFolder))
			{
				Debug.Log("creating :"+typeFolder);
				System.IO.Directory.CreateDirectory(typeFolder);
				Debug.Log("creating :"+typeFolder);
			}

			Debug.Log("In REduce Files:  "+item);
			if (!System.IO.Directory.Exists (thumbFolder))
			{
				System.IO.Directory.CreateDirectory(thumbFolder);
				Debug.Log("creating :"+thumbFolder);
			}

			// The PDF is copied only if the room folder does not already hold a file of that name.
			if(!System.IO.File.Exists(System.IO.Path.Combine(typeFolder, shortFileName)))
				System.IO.File.Copy (item, System.IO.Path.Combine (typeFolder, shortFileName));

			// Thumbnail name swaps the text after the last dot for .jpg, so report.v2.pdf becomes
			// report.v2.jpg; a name with no dot makes Substring throw.
			if (FileLocked.IsFileLocked (System.IO.Path.Combine (thumbFolder, shortFileName.Substring(0,shortFileName.LastIndexOf(".")) + ".jpg"))) {
			}
			else
				System.IO.File.WriteAllBytes (System.IO.Path.Combine (thumbFolder, shortFileName.Substring(0,shortFileName.LastIndexOf(".")) + ".jpg"), texMain.EncodeToJPG ());
			Resources.UnloadUnusedAssets();

			// it's going to happen, 100% certain, so now is a good time
			System.GC.Collect();
			return System.IO.Path.Combine (thumbFolder, shortFileName.Substring(0,shortFileName.LastIndexOf(".")) + ".jpg");
		}

		public static string CopyOBJ(string item){

			float smaller;
			var maxSize = 64;
			int newX;
			// Open wait windows are gathered so every rejection path can close them before
			// returning.
			UIPleaseWait[] abc = UnityEngine.GameObject.FindObjectsOfType<UIPleaseWait>();

			// Counts only the direct files and subfolders of the OBJ file's folder.
			string[] AmountOfFiles = System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(item));
			string[] AmountOfFilesDirs = System.IO.Directory.GetDirectories(System.IO.Path.GetDirectoryName(item));

			int maxAmountFile = 20;
			int maxAmountFileDir = 4;
			// With 20 or more files or more than 4 subfolders the import stops and an Error:
			// string is returned in place of a path.
			if (AmountOfFiles.Length >= maxAmountFile || AmountOfFilesDirs.Length > maxAmountFileDir)
			{
				foreach(UIPleaseWait searched in abc){
					searched.Close();
				}
				Debug.Log("Too many files in this directory or subdirectories");
				return "Error: OBJ must be less than "+maxAmountFile+" files and "+maxAmountFileDir+" Directories";
			}

			long nowF=0;
			long nowD=0;

			long maxFile = 5000000;
			long maxFolder = 15000000;

			Debug.Log(System.IO.Path.GetDirectoryName(item));
			System.IO.DirectoryInfo info = new System.IO.DirectoryInfo(System.IO.Path.GetDirectoryName(item));
			System.IO.FileInfo[] files = info.GetFiles();
			// nowF tracks the largest file and nowD the total bytes, counting the top folder and
			// every subfolder below it.
			foreach (System.IO.FileInfo file in files)
			{
				Debug.Log(file.ToString());
				if (file.Length > nowF)
				{
					nowF = file.Length;
				}
				nowD = file.Length + nowD;
			}

			foreach (string dir in AmountOfFilesDirs)
			{
				Debug.Log(dir);
				info = new System.IO.DirectoryInfo(dir);
				files = info.GetFiles("*.*", System.IO.SearchOption.AllDirectories);
				foreach (System.IO.FileInfo file in files)
				{
					Debug.Log(file.ToString());
					if (file.Length > nowF)
					{
						nowF = file.Length;
					}
					nowD = file.Length + nowD;
				}
			}


			// Only the total is enforced: ten files of 2,000,000 bytes sum to 20,000,000, over the
			// 15,000,000 limit, even though none is large alone.
			if (nowD > maxFolder)
			{
				Debug.Log("Max File " + nowF + " bytes & Total Size of " + nowD + " bytes in folders");
				Debug.Log("Too large of files in this directory or subdirectories");
				foreach(UIPleaseWait searched in abc){
					searched.Close();
				}
				return "Error: Combined files in OBJ folder must be less than "+maxFolder+" bytes";
			}
			Debug.Log("Max File " + nowF + " bytes & Total Size of " + nowD + " bytes in folders");

			// A texture from Resources is used as the thumbnail for every OBJ import.
			Texture2D texMain = Resources.Load("objicon") as Texture2D;

			string shortFileName = GetFileName(item);

			string typeFolder = Path.Combine(LoginSystem.Settings.propsLocal, PlayerPrefs.GetInt(LoginSystem.Settings.roomID).ToString());

			typeFolder = Path.Combine(typeFolder, LoginSystem.Settings.objLocal);
			var thumbFolder = Path.Combine(typeFolder, LoginSystem.Settings.thumbNailDirectoryName);
			// The last four characters are dropped, so model.obj gives the folder name model.
			var objFolderName = shortFileName.Substring(0,shortFileName.Length - 4);
			var objFolder = Path.Combine(typeFolder, objFolderName);
			if (!System.IO.Directory.Exists (typeFolder))
			{
				Debug.Log("creating :"+typeFolder);
				System.IO.Directory.CreateDirectory(typeFolder);
				Debug.Log("creating :"+typeFolder);
			}
			if (!System.IO.Directory.Exists (objFolder))
			{
				Debug.Log("creating :"+objFolder);
				System.IO.Directory.CreateDirectory(objFolder);
			}
			if (!System.IO.Directory.Exists (thumbFolder))
			{
				System.IO.Directory.CreateDirectory(thumbFolder);
				Debug.Log("creating :"+thumbFolder);
			}

			// The source folder is item minus the file name and one separator.
			string[] directs = System.IO.Directory.GetDirectories(item.Substring(0,item.Length - shortFileName.Length - 1));

			// Recreates the first level of subfolders; deeper ones are made as their files are copied.
			foreach (string directory in directs)
			{
			Debug.Log("SHALAM"+directory);
			if (!System.IO.Directory.Exists(System.IO.Path.Combine (objFolder, GetFileName(directory))))
			{
				System.IO.Directory.CreateDirectory(System.IO.Path.Combine (objFolder, GetFileName(directory)));
				Debug.Log("creating MAKE IT! :"+System.IO.Path.Combine (objFolder, GetFileName(directory)));
			}
				}



			// If the OBJ file already exists in the target folder, nothing is copied again.
			if(!System.IO.File.Exists(System.IO.Path.Combine(objFolder, shortFileName)))
			{
				if (item.Contains("/"))
				{
					// Every file below the source folder is copied keeping its relative path; for
					// item /d/m/model.obj, /d/m/tex/a.png goes to tex/a.png and also to a.png at
					// the top of objFolder if that name is free.
					string[] residualFiles = System.IO.Directory.GetFiles(item.Substring(0, item.LastIndexOf("/")), "*.*", System.IO.SearchOption.AllDirectories);
					foreach (string file in residualFiles)
					{
						if (file != "." && file != "..")
						{
							Debug.Log("Boobie!!!!!!!!!!!! : " + System.IO.Path.GetFileName(file));

							Debug.Log("Copy!!!!!! :" + System.IO.Path.Combine(objFolder, System.IO.Path.GetFileName(file)));

							string copyPath = System.IO.Path.Combine (objFolder, file.Substring(item.LastIndexOf("/") + 1));
							System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(copyPath));
							// File.Copy is called without overwrite, so an existing copyPath
							// throws.
							System.IO.File.Copy(file, copyPath);

							string flatCopyPath = System.IO.Path.Combine (objFolder, System.IO.Path.GetFileName(file));
							if(copyPath != flatCopyPath && !System.IO.File.Exists(flatCopyPath))
							System.IO.File.Copy(file, flatCopyPath);
						}
					}
				}
				else if (item.Contains(@"\"))
				{
					// Same copy for paths using backslashes, taken only when item has no forward
					// slash.
					string[] residualFiles = System.IO.Directory.GetFiles(item.Substring(0, item.LastIndexOf(@"\")), "*.*", System.IO.SearchOption.AllDirectories);
					foreach (string file in residualFiles)
					{
						if (file != "." && file != "..")
						{
							Debug.Log("Boobie!!!!!!!!!!!! : " + System.IO.Path.GetFileName(file));
							Debug.Log("Copy!!!!!! :" + System.IO.Path.Combine(objFolder, System.IO.Path.GetFileName(file)));
							string copyPath = System.IO.Path.Combine (objFolder, file.Substring(item.LastIndexOf(@"\") + 1));
							System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(copyPath));
							System.IO.File.Copy(file, copyPath);

							string flatCopyPath = System.IO.Path.Combine (objFolder, System.IO.Path.GetFileName(file));
							if(copyPath != flatCopyPath && !System.IO.File.Exists(flatCopyPath))
							System.IO.File.Copy(file, flatCopyPath);
						}

					}
				}
				else
				{
					// A bare file name with no separator copies nothing.
					Debug.Log("OOOOOOOOPS!");
				}
			}
			if (FileLocked.IsFileLocked (System.IO.Path.Combine (thumbFolder, shortFileName))) {
			}
			else
				System.IO.File.WriteAllBytes (System.IO.Path.Combine (thumbFolder, shortFileName.Substring(0,shortFileName.LastIndexOf(".")) + ".jpg"), texMain.EncodeToJPG ());
			Resources.UnloadUnusedAssets();

			// it's going to happen, 100% certain, so now is a good time
			System.GC.Collect();
			// Returns the thumbnail path with the extension replaced by .jpg.
			return System.IO.Path.Combine (thumbFolder, shortFileName.Substring(0,shortFileName.LastIndexOf(".")) + ".jpg");
		}

		/// <summary>
		/// Builds a new texture with width and height swapped, same format and no mipmaps, from the
		/// top mip level of image.
		/// </summary>
		public static Texture2D rotateTexture(Texture2D image)
		{
			Texture2D result = new Texture2D(image.height, image.width, image.format, false);
			Color32[] pixels = image.GetPixels32(0);
			pixels = rotateTextureGrid(pixels,image.width,image.height);
			result.SetPixels32(pixels);
			result.Apply();



			return result;
		}

		public static Color32[] rotateTextureGrid(Color32[] tex, int wid, int hi)
		{
			Color32[] ret = new Color32[wid * hi];

			for (int y = 0; y < hi; y++)
			{
				for (int x = 0; x < wid; x++)
				{
					// Source pixel (x, y) lands at row wid-1-x, column y of a grid hi wide; for a
					// 3 by 2 image, pixel (0,0) goes to index 4, row 2, and pixel (2,0) to index
					// 0.
					ret[y + (wid - 1 - x) * hi] = tex[x + y * wid];
				}
			}

			return ret;
		}

	}
}
