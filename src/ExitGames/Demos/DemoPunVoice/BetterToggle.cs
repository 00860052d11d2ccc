/*
 * Rebroadcasts every value change of the Toggle on this GameObject through one static event,
 * passing that Toggle so subscribers can tell which one fired.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


namespace ExitGames.Demos.DemoPunVoice
{
    [RequireComponent(typeof(Toggle))]
    [DisallowMultipleComponent]
    public class BetterToggle : MonoBehaviour
    {
        public delegate void OnToggle(Toggle toggle);


        private Toggle toggle;

        /// <summary>
        /// Static, so it is shared by all instances and subscribers need no reference to any
        /// toggle.
        /// </summary>
        public static event OnToggle ToggleValueChanged;


        void Start()
        {
            toggle = GetComponent<Toggle>();
            toggle.onValueChanged.AddListener((b) => { OnToggleValueChanged(); });
        }

        public void OnToggleValueChanged()
        {
            if (BetterToggle.ToggleValueChanged != null)
                BetterToggle.ToggleValueChanged(this.toggle);
        }
    }
}
