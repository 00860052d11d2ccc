/*
 * Keeps the attached GameObject alive across scene loads from Awake onward.
 */
using System;
using UnityEngine;
namespace Jallator
{
	public class DontDestroyOnLoad : MonoBehaviour
	{
		private void Awake()
		{
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		}
	}
}
