/*
 * Holds two public loading flags; its Start does nothing.
 */
using UnityEngine;

public class StillLoadingClass : MonoBehaviour
{
    public bool stillLoading;
    public bool stillLoading360;
    void Start()
    {
    }

}
