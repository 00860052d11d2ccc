using Jallator.UIWidgets;
using UnityEngine;
using UnityEngine.UI;

namespace Jallator.LoginSystem
{
	/// <summary>
	/// UIReport, can be used for reporting generic things, but this widget is is being used for the block list.
	/// </summary>
	public class UIReport:UIWidget
	{
		public PlayerRelationships theRelationship;
        public BlockPanelData theData;
		public InputField description;
		public Dropdown offenseType;// The type of offense.
		public Text offensiveMember;
		/// <summary>
		/// Resets the dropdown to its first option and clears the description before showing, so no
		/// earlier entry carries over.
		/// </summary>
		public override void Show(){
			offenseType.value = 0;
			offensiveMember.text = "Member to report: "+theData.nameOfPlayerInRelationship.text;
			description.text = null; 
			base.Show (); 
		}
		public void SubmitReport(){
			Debug.Log ("Submit");
			// The offence is sent as the dropdown's caption text, not its index, so the report
			// holds the label the player saw.
			theData.SubmitReport (description.text, offenseType.captionText.text);
			Debug.Log ("Submitted");

		}


	}
}
