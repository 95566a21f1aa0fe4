/*
 * Opens the tutorial automatically only on the first play, records that in saved preferences, and
 * reopens it whenever the Help input button is pressed.
 */
using Core.Loading;
using Core.Messaging;
using UnityEngine;

namespace GameState
{
    public class TutorialController : MonoBehaviour
    {
        private void Start()
        {
            if (PlayerPreferences.hasPlayedAtLeastOnce) return;

            PlayerPreferences.hasPlayedAtLeastOnce = true;
            PlayerPreferences.Save();

            MessageBus.InvokeOnTutorial();
        }


        private void Update()
        {
            if (Input.GetButtonDown("Help"))
            {
                MessageBus.InvokeOnTutorial();
            }
        }
    }
}
