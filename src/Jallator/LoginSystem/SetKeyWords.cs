/*
 * Calls myUpdates.SetKeyWordsInput each time this object is enabled.
 */
using UnityEngine;

namespace Jallator.LoginSystem {
    public class SetKeyWords : MonoBehaviour {
        public RoomUpdates myUpdates;

        void OnEnable() {
            myUpdates.SetKeyWordsInput();
        }
    }
}
