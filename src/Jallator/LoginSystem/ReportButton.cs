/*
 * Hands a block panel's data and its relationship over to a report window, so the window works on
 * that entry.
 */
using UnityEngine;

namespace Jallator.LoginSystem
{
    public class ReportButton : MonoBehaviour
    {
        public BlockPanelData theData;
        public UIReport reportWindow;

        public void SetRelationship()
        {
            this.reportWindow.theRelationship = this.theData.theRelationship;
            this.reportWindow.theData = this.theData;
            Debug.Log("Hello");
        }
    }
}
