using UnityEngine;

public class OthersTalking : MonoBehaviour {
    public System.Collections.Generic.List<bool> othersQuiet; // keeps track of room's quiet status

    /**
     * Description: Initialize the list of boolean variables (index) which is 
     * used to show the online room is quiet 
     * Input: None
     * Output: None
     */
    public void Start() {
        othersQuiet = new System.Collections.Generic.List<bool>();
    }


    /**
     * Description: Keep track of when a new player (voice) joins the
     * online room and stores this player's quiet status
     * Input: Boolean - player's quiet status
     * Output: Int - the new player's index
     */
    public int AddCharacter(bool isCharacterQuiet) {
        othersQuiet.Add(isCharacterQuiet);
        // The index is the entry's list position, e.g. the third player added gets 2.
        return (othersQuiet.Count-1);
    }

    /**
     * Description: Checks to see if every player other than
     * the given one is quiet
     * Input: Int - player ID
     * Output: Boolean - others' quiet status
     */
    public bool AreOthersQuiet(int myVoiceID) {
        bool isQuiet = true;
        // Before Start creates the list, this reports not quiet rather than quiet.
        if (othersQuiet == null) {
            Debug.Log("null list quiet");
            return false;
        }
        for (int i = 0; i < othersQuiet.Count;i++) {
            // An out-of-range myVoiceID excludes nobody, so every player is checked.
            if (i != myVoiceID && !othersQuiet[i]) {
                 isQuiet = false;
            }
            
        }
        return (isQuiet);
    }

    /**
     * Description: Checks to see if entire room is quiet
     * Input: None
     * Output: Boolean - room's quiet status
     */
    public bool IsRoomQuiet() {
        // An empty list counts as quiet, since no entry can clear this flag.
        bool isQuiet = true;
        if (othersQuiet == null) {
            Debug.Log("null list quiet");
            return false;
        }
        for (int i = 0; i < othersQuiet.Count;i++) {
            if (!othersQuiet[i]) {
                 isQuiet = false;
            }
            
        }
        return (isQuiet);
    }
}
