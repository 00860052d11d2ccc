using UnityEngine;

public class Straighten : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // World rotation is reset once at start. Rotations applied later are left as they are.
        gameObject.transform.eulerAngles = new Vector3(0, 0, 0);
    }
}
