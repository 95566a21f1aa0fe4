/*
 * Turns a revivable death or a game over into a slow-motion pause of fixed length. Either event
 * sets the slow-motion timescale, then a coroutine waits, raises the revive-button or
 * result-screen message and stops time.
 */
using System.Collections;
using Core.Messaging;
using UnityEngine;

namespace GameState
{
    public class GameOverDelay : MonoBehaviour
    {
        [SerializeField, Min(0)] private float delay = 5.0f;
        [SerializeField, Min(0.1f)] private float slowMoTimescale = 0.5f;

        private void Awake()
        {
            MessageBus.GameOver += OnGameOver;
            MessageBus.PlayerDeathRevivable += OnPlayerDeathRevivable;

        }

        private void OnDestroy()
        {
            MessageBus.GameOver -= OnGameOver;
            MessageBus.PlayerDeathRevivable -= OnPlayerDeathRevivable;

            // Time.timeScale is global, so without this reset the slowed or stopped speed would
            // remain after this object is gone.
            TimescaleController.StartTime();
        }

        private void OnPlayerDeathRevivable()
        {
            TimescaleController.SetTimescale(slowMoTimescale);
            StartCoroutine(AfterReviveableDelay());
        }

        private void OnGameOver(bool isWon)
        {
            TimescaleController.SetTimescale(slowMoTimescale);
            StartCoroutine(AfterGameOverDelay());
        }


        private IEnumerator AfterReviveableDelay()
        {
           
            // This wait runs in real time, so it lasts exactly delay seconds despite slow motion;
            // at the defaults a scaled wait would take 5 / 0.5 = 10 s.
            yield return new WaitForSecondsRealtime(delay);

            MessageBus.InvokeShowReviveButton();

            // PauseController also holds the timescale at 0 while the revive button is shown.
            TimescaleController.StopTime();
        }


        private IEnumerator AfterGameOverDelay()
        {
            yield return new WaitForSecondsRealtime(delay);


            MessageBus.InvokeOnResultScreen();

            TimescaleController.StopTime();
        }
    }
}
