/*
 * Lets a member list button carry the GroupContactClass it shows.
 */
using UnityEngine;

namespace Jallator.LoginSystem
{
	public class ButtonGroupContact : MonoBehaviour
	{
		public GroupContactClass myContact;
	}
}
