/*
 * Lets a group list button carry the GroupClass it shows.
 */
using UnityEngine;

namespace Jallator.LoginSystem
{
	public class ButtonGroup : MonoBehaviour
	{
		public GroupClass myGroup;
	}
}
