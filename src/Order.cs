/*
 * Holds a single integer order value on a GameObject, zero by default.
 */
using UnityEngine;

public class Order : MonoBehaviour {	
	public int order = 0;
}
