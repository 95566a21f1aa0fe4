/*
 * Holds game-wide static events whose Invoke methods do nothing when no handler is attached, plus
 * the pause menu's flag. The pause event is the only one whose state is kept here; every other
 * Invoke just forwards its argument.
 */
using System;

namespace Core.Messaging
{
    /// <summary>
    /// Game-wide events; each is raised by the Invoke method named after it.
    /// </summary>
    public static class MessageBus
    {
        public static event Action<bool> GameOver;
        public static event Action PlayerDeathRevivable;
        public static event Action OnTutorial;
        public static event Action OnTutorialContinue;
        public static event Action<bool> OnGamePaused;
        public static event Action OnResultScreen;
        public static event Action ShowReviveButton;
        public static event Action PlayerRevived;
        /// <summary>
        /// Carries the match's remaining seconds. The console driver and the tests read the
        /// remaining time only from this event.
        /// </summary>
        public static event Action<float> OnRemainingGameTimeTick;

        /// <summary>
        /// The pause menu's state; only InvokeToggleGamePause changes it.
        /// </summary>
        public static bool IsPaused { get; private set; }

        public static void InvokeGameOver(bool isWon) => GameOver?.Invoke(isWon);
        public static void InvokePlayerDeathRevivable() => PlayerDeathRevivable?.Invoke();
        public static void InvokeOnTutorial() => OnTutorial?.Invoke();
        public static void InvokeOnTutorialContinue() => OnTutorialContinue?.Invoke();
        public static void InvokeOnResultScreen() => OnResultScreen?.Invoke();
        public static void InvokeShowReviveButton() => ShowReviveButton?.Invoke();
        public static void InvokePlayerRevived() => PlayerRevived?.Invoke();
        public static void InvokeOnRemainingGameTimeTick(float remainingSeconds) => OnRemainingGameTimeTick?.Invoke(remainingSeconds);

        /// <summary>
        /// Flips the flag before raising, so handlers get the new state: the first call sends true
        /// and the second sends false.
        /// </summary>
        public static void InvokeToggleGamePause()
        {
            IsPaused = !IsPaused;
            OnGamePaused?.Invoke(IsPaused);
        }
    }
}
