/*
 * Declares a UIWidget subclass whose Start method does nothing.
 */
using Jallator.UIWidgets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
namespace Jallator.LoginSystem
{
	public class UIManageBlocking:UIWidget
	{
		void Start()
        {


        }

	}
}
