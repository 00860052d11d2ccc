/*
 * Exercises small standalone scripts one by one: startup UI handling, persistence across scene
 * loads, the wait window's timeout, quit and policy links, help toggling, platform-dependent
 * visibility, transform helpers, audio, toggle events, the coroutine queue, the callback registry,
 * log filtering and EXIF number reading. Most tests reset the engine with World.Start, build
 * objects by hand, advance EngineLoop frames and assert on state. Output sent to the application
 * or the log is checked through Trace.
 */
using System.Collections;
using System.Collections.Generic;
using ExifLib;
using ExitGames.Demos.DemoPunVoice;
using Jallator;
using Jallator.LoginSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
	/// <summary>A handler with one event, as a window built on the callback registry would have.</summary>
	public class ClickHandler : CallbackHandler
	{
		/// <summary>
		/// Lists the event names this handler accepts; only "click" is declared.
		/// </summary>
		public override string[] Callbacks { get { return new[] { "click" }; } }
		/// <summary>
		/// Fires "click" with empty event data.
		/// </summary>
		public void Click() { Execute("click", new CallbackEventData()); }
	}

	public class UtilityTests
	{
		[Fact]
		public void ThePersistentUiIsShownAndTheDuplicateDropped()
		{
			Start();
			var ui = new GameObject("UI");
			// Starts invisible so the test can see the startup scripts raise alpha to 1.
			ui.AddComponent<CanvasGroup>().alpha = 0;
			var holder = new GameObject("Starter");
			// Kept inactive while the components are added and their private fields set, so their
			// startup runs only after SetField below.
			holder.SetActive(false);
			var starter = holder.AddComponent<StarterScript>();
			var check = holder.AddComponent<StarterCheck>();
			var duplicate = new GameObject("Duplicate UI");
			EngineLoop.SetField(check, "myStarter", starter);
			EngineLoop.SetField(check, "myUI", duplicate);
			holder.SetActive(true);
			EngineLoop.Step();
			Assert.Equal(1f, ui.GetComponent<CanvasGroup>().alpha);
			// Unity's == reports a destroyed object as null, so this checks the duplicate was
			// destroyed.
			Assert.True(duplicate == null);
		}

		[Fact]
		public void MarkedObjectsSurviveASceneLoad()
		{
			Start();
			var kept = new GameObject("Kept");
			kept.AddComponent<DontDestroyOnLoad>();
			var dropped = new GameObject("Dropped");
			EngineLoop.LoadScene("Studio");
			// Only the object marked with DontDestroyOnLoad outlives the load.
			Assert.True(kept != null && dropped == null);
		}

		[Fact]
		public void ThePleaseWaitWindowTimesOutAfter45Seconds()
		{
			FirstScene(out UIPleaseWait wait);
			wait.Show();
			wait.StartCoroutine(wait.timeOut());
			// At the 50 frames per second these counts assume, 2200 frames is 44 seconds, so the
			// window is still up. The next 60 frames pass 45 seconds and it closes.
			for (int i = 0; i < 44 * 50; i++) EngineLoop.Step();
			Assert.True(Shown(wait));
			for (int i = 0; i < 60; i++) EngineLoop.Step();
			Assert.False(Shown(wait));
		}

		/// <summary>
		/// Settles first so startup work ends before the timer coroutine begins.
		/// </summary>
		static void FirstScene(out UIPleaseWait wait) { wait = Start().Wait; Settle(); }

		[Fact]
		public void QuitAndThePrivacyPolicyReachTheApplication()
		{
			Start();
			new GameObject("Quit").AddComponent<Quit>().QuitApp();
			new GameObject("Policy").AddComponent<PrivacyPolicy>().LinkToPolicy();
			// Application calls are recorded in Trace rather than carried out.
			Assert.Contains("Application.Quit", Trace.ToString());
			Assert.Contains("Application.OpenURL http://www.vrstudio.example/files/License_Agreement__Privacy_Policy.pdf", Trace.ToString());
		}

		[Fact]
		public void HelpTogglesAndClosingHidesEveryDetailPage()
		{
			Start();
			var help = new GameObject("Help").AddComponent<ShowHelp>();
			help.helpMenu = new GameObject("Menu");
			help.helpMenu.SetActive(false);
			help.detailInstructions = new GameObject("Details");
			var page = new GameObject("Page");
			page.transform.SetParent(help.detailInstructions.transform, false);
			help.ClickHelp();
			// The first click shows the menu and every detail page. The second hides both,
			// including the child page.
			Assert.True(help.helpMenu.activeSelf && page.activeSelf);
			help.ClickHelp();
			Assert.False(help.helpMenu.activeSelf || page.activeSelf);
		}

		[Theory]
		[InlineData(RuntimePlatform.WindowsPlayer, true)]
		[InlineData(RuntimePlatform.Android, false)]
		public void DesktopOnlyObjectsHideElsewhere(RuntimePlatform platform, bool shown)
		{
			Start();
			// The platform is set before the next step, when the component checks it.
			EngineLoop.Platform = platform;
			var go = new GameObject("Desktop");
			go.AddComponent<ShowOnStanalone>();
			EngineLoop.Step();
			Assert.Equal(shown, go.activeSelf);
		}

		[Fact]
		public void MoveMeSnapsToItsTargetAndStraightenLevels()
		{
			Start();
			var target = new GameObject("Target");
			target.transform.position = new Vector3(1, 2, 3);
			var go = new GameObject("Mover");
			// Inactive until both components and the target are in place, so both run their
			// startup together on the step below.
			go.SetActive(false);
			go.AddComponent<MoveMe>().target = target;
			go.transform.eulerAngles = new Vector3(10, 20, 30);
			go.AddComponent<Straighten>();
			go.SetActive(true);
			EngineLoop.Step();
			// Compared as strings, so float error below the printed precision cannot fail the
			// check.
			Assert.Equal(new Vector3(1, 2, 3).ToString(), go.transform.position.ToString());
			Assert.Equal(Vector3.zero.ToString(), go.transform.eulerAngles.ToString());
		}

		[Fact]
		public void TheAudioScriptPlaysItsClip()
		{
			Start();
			var player = new GameObject("Audio").AddComponent<PlayerAudioScript>();
			player.audioSource = player.gameObject.AddComponent<AudioSource>();
			player.audioClip = new AudioClip();
			player.playClip();
			Assert.True(player.audioSource.isPlaying);
			Assert.Same(player.audioClip, player.audioSource.clip);
		}

		[Fact]
		public void BetterToggleAnnouncesEveryChange()
		{
			Start();
			var go = new GameObject("Toggle");
			var toggle = go.AddComponent<Toggle>();
			go.AddComponent<BetterToggle>();
			// One step lets BetterToggle hook into the Toggle before the value changes.
			EngineLoop.Step();
			Toggle heard = null;
			BetterToggle.OnToggle listener = t => heard = t;
			BetterToggle.ToggleValueChanged += listener;
			toggle.isOn = true;
			// The event is static, so the listener is removed before asserting; a failure can then
			// not leave it attached for later tests.
			BetterToggle.ToggleValueChanged -= listener;
			Assert.Same(toggle, heard);
		}

		/// <summary>
		/// Logs its start, waits the given number of frames, then logs its end, so the log shows
		/// whether queued routines overlap.
		/// </summary>
		static IEnumerator Step(List<string> log, string name, int frames)
		{
			log.Add(name + " starts");
			for (int i = 0; i < frames; i++) yield return null;
			log.Add(name + " ends");
		}

		[Fact]
		public void QueuedCoroutinesRunOneAfterAnother()
		{
			Start();
			// The component only serves as the MonoBehaviour that runs the queue's coroutines.
			var owner = new GameObject("Owner").AddComponent<DropDownOptions>();
			var log = new List<string>();
			var queue = new CoroutineQueue(owner);
			queue.EnqueueAction(Step(log, "a", 3));
			queue.EnqueueAction(Step(log, "b", 1));
			queue.Start();
			// Ten frames cover both routines: three frames for a, one for b.
			for (int i = 0; i < 10; i++) EngineLoop.Step();
			Assert.Equal(new[] { "a starts", "a ends", "b starts", "b ends" }, log);
			queue.Stop();
			// After Stop, a newly queued routine does not run, so the log stays at four entries.
			queue.EnqueueAction(Step(log, "c", 1));
			EngineLoop.Step();
			Assert.Equal(4, log.Count);
		}

		[Fact]
		public void CallbackListenersAreCalledAndRemoved()
		{
			Start();
			var handler = new GameObject("Handler").AddComponent<ClickHandler>();
			int calls = 0;
			UnityAction<CallbackEventData> listener = d => calls++;
			handler.RegisterListener("click", listener);
			// "other" is not among the handler's declared Callbacks, and "click" never reaches it.
			// Only the first click counts, giving 1.
			handler.RegisterListener("other", d => calls += 100);
			handler.Click();
			handler.RemoveListener("click", listener);
			handler.Click();
			Assert.Equal(1, calls);
		}

		[Fact]
		public void TheLogFilterPassesOnlyItsLevels()
		{
			Start();
			// At Warn level, info is dropped. Warnings and errors pass with their tag, prefixed
			// "Warning: " and "Error: ".
			var filter = new DebugFilter(DebugFilter.FilterLevel.Warn, "[T]");
			filter.LogInfo("info");
			filter.LogWarning("warn");
			filter.LogError("error");
			Assert.DoesNotContain("[T] info", Trace.ToString());
			Assert.Contains("Warning: [T] warn", Trace.ToString());
			Assert.Contains("Error: [T] error", Trace.ToString());
		}

		[Fact]
		public void ExifNumbersReadInEitherByteOrder()
		{
			byte[] data = { 0x12, 0x34, 0x56, 0x78, 0, 0, 0, 0 };
			// false reads the bytes in their stored order, 0x12 then 0x34; true reads them
			// reversed.
			Assert.Equal(0x1234, ExifIO.ReadUShort(data, 0, false));
			Assert.Equal(0x3412, ExifIO.ReadUShort(data, 0, true));
			Assert.Equal(0x12345678, ExifIO.ReadInt(data, 0, false));
			Assert.Equal(0x78563412u, ExifIO.ReadUInt(data, 0, true));
			// The eight bytes read as a big-endian double match BitConverter over the reversed
			// bytes.
			Assert.Equal(System.BitConverter.ToDouble(new byte[] { 0, 0, 0, 0, 0x78, 0x56, 0x34, 0x12 }, 0), ExifIO.ReadDouble(data, 0, false));
		}
	}
}
