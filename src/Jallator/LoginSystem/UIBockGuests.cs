/*
 * After the base widget show, Show starts its LambdaBlockGuests component's getRoomActivity
 * coroutine on this widget, so that coroutine stops if this object is deactivated.
 */
using UnityEngine;
using Jallator.UIWidgets;
using Newtonsoft.Json;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

namespace Jallator.LoginSystem
{
    public class UIBockGuests : UIWidget
    {
        public LambdaBlockGuests myLambdaBlockGuests;
        public GameObject subPanel;

        public override void Show()
        {
            base.Show();
            StartCoroutine(myLambdaBlockGuests.getRoomActivity());

         
        }

        void Update()
        {
        }

       

    }
}
