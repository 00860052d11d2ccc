/*
 * Backs one row of the block lists. Start hooks three buttons up by child name and skips any that
 * are absent. Each button flips one block flag of the row's relationship between 1 and 2,
 * recolours itself, and posts the whole relationship to the server's update script. SubmitReport
 * posts a report naming the signed-in account, the other player and the last room, and only logs
 * the reply.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jallator.LoginSystem
{
	/// <summary>
	/// One person's row in the block lists: the relationship with its three block flags (1 allowed,
	/// 2 blocked), the rooms both attended, and the report about this person.
	/// </summary>
	public class BlockPanelData : MonoBehaviour
	{
		/// <summary>
		/// Must be set before any toggle or report runs, because they read and write its flags and
		/// its Player1 and Player2 ids directly.
		/// </summary>
		public PlayerRelationships theRelationship;
		public List<RoomsActivity> thisPanelActivity = new List<RoomsActivity>();
		public string lastRoomAttended;
		public Text nameOfPlayerInRelationship;

		void Start()
		{
			Wire("InRoomPrivelageButton", ToggleBlockOnGreet);
			Wire("Player1PermissionButton", ToggleBlockFromHostedRooms);
			Wire("Player2PermissionButton", ToggleBlockFromOwnedRooms);
		}

		void Wire(string buttonName, UnityEngine.Events.UnityAction toggle)
		{
			GameObject button = gameObject.FindChild(buttonName, true);
			if (button != null) {
				button.GetComponent<Button>().onClick.AddListener(toggle);
			}
		}

		/// <summary>
		/// A blocked flag shows its button red, an allowed one green.
		/// </summary>
		void ShowFlag(string buttonName, int flag)
		{
			GameObject button = gameObject.FindChild(buttonName, true);
			if (button != null) {
				button.GetComponentInChildren<Image>().color = flag == 2 ? Color.red : Color.green;
			}
		}

		public void ToggleBlockOnGreet()
		{
			// Only 2 becomes 1; any other value becomes 2, so a flag holding 0 flips straight to
			// blocked.
			theRelationship.BlockOnGreet = theRelationship.BlockOnGreet == 2 ? 1 : 2;
			ShowFlag("InRoomPrivelageButton", theRelationship.BlockOnGreet);
			StartCoroutine(SaveRelationship());
		}

		public void ToggleBlockFromHostedRooms()
		{
			theRelationship.BlockFromHostedRooms = theRelationship.BlockFromHostedRooms == 2 ? 1 : 2;
			ShowFlag("Player1PermissionButton", theRelationship.BlockFromHostedRooms);
			StartCoroutine(SaveRelationship());
		}

		public void ToggleBlockFromOwnedRooms()
		{
			theRelationship.BlockFromOwnedRooms = theRelationship.BlockFromOwnedRooms == 2 ? 1 : 2;
			ShowFlag("Player2PermissionButton", theRelationship.BlockFromOwnedRooms);
			StartCoroutine(SaveRelationship());
		}

		/// <summary>
		/// All three flags go in every save, so each post carries the other two flags as they
		/// stand. The reply is only logged, and a failed save does not undo the flip or the colour
		/// on screen.
		/// </summary>
		IEnumerator SaveRelationship()
		{
			WWWForm form = new WWWForm();
			form.AddField("Player1", theRelationship.Player1);
			form.AddField("Player2", theRelationship.Player2);
			form.AddField("BlockOnGreet", theRelationship.BlockOnGreet);
			form.AddField("BlockFromHostedRooms", theRelationship.BlockFromHostedRooms);
			form.AddField("BlockFromOwnedRooms", theRelationship.BlockFromOwnedRooms);
			WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.updateRelationshipPHP, form);
			while (!w.isDone) {
				yield return new WaitForEndOfFrame();
			}
			LoginSystem.logger.LogInfo("[BlockPanelData] Relationship saved: " + w.text);
		}

		public void SubmitReport(string description, string offenseCaption)
		{
			StartCoroutine(SubmitReportInternal(description, offenseCaption));
		}

		IEnumerator SubmitReportInternal(string description, string offenseCaption)
		{
			WWWForm form = new WWWForm();
			// The reporter is the account id that login stored under the accountID key;
			// PlayerPrefs.GetInt gives 0 when nothing was stored.
			form.AddField("reporterID", PlayerPrefs.GetInt(LoginSystem.Settings.accountID));
			form.AddField("reportedID", theRelationship.Player2);
			form.AddField("offense", offenseCaption);
			form.AddField("description", description);
			form.AddField("lastRoom", lastRoomAttended);
			WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.submitReportPHP, form);
			while (!w.isDone) {
				yield return new WaitForEndOfFrame();
			}
			LoginSystem.logger.LogInfo("[BlockPanelData] Report submitted: " + w.text);
		}
	}
}
