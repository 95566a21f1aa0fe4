/*
 * Collects pause reasons from messaging events as separate flags and keeps the global timescale at
 * 0 while any of them holds and at 1 otherwise. Opening a draft has two handlers because one
 * source passes a choice count, which is ignored. Nothing in this component clears the
 * result-screen flag, so once that screen is shown time stays stopped until destruction. On
 * destruction the component unsubscribes, restores normal speed and turns off the bus's own pause
 * state if it is still set.
 */
using Core.Messaging;
using Core.Messaging.UI;
using UnityEngine;

namespace GameState
{
    /// <summary>
    /// Time runs at 1 only while none of the six pause reasons holds; each setter recomputes
    /// timescale.
    /// </summary>
    public class PauseController : MonoBehaviour
    {
        private bool TutorialOpen
        {
            get => tutorialOpen;
            set
            {
                tutorialOpen = value;
                RefreshTimescale();
            }
        }

        private bool IsGamePaused
        {
            get => isGamePaused;
            set
            {
                isGamePaused = value;
                RefreshTimescale();
            }
        }

        private bool IsDraftOpen
        {
            get => isDraftOpen;
            set
            {
                isDraftOpen = value;
                RefreshTimescale();
            }
        }

        private bool IsLootboxPopupOpen
        {
            get => isLootboxPopupOpen;
            set
            {
                isLootboxPopupOpen = value;
                RefreshTimescale();
            }
        }

        private bool ResultScreenOpen
        {
            get => resultScreenOpen;
            set
            {
                resultScreenOpen = value;
                RefreshTimescale();
            }
        }

        private bool ReviveButtonShown
        {
            get => reviveButtonShown;
            set
            {
                reviveButtonShown = value;
                RefreshTimescale();
            }
        }

        /// <summary>
        /// The reasons are independent, so closing the tutorial while a draft is still open leaves
        /// time at 0.
        /// </summary>
        private bool IsPaused => IsDraftOpen || TutorialOpen || IsLootboxPopupOpen || ResultScreenOpen || IsGamePaused || ReviveButtonShown;

        private bool tutorialOpen;
        private bool isGamePaused;
        private bool isDraftOpen;
        private bool isLootboxPopupOpen;
        private bool resultScreenOpen;
        private bool reviveButtonShown;

        /// <summary>
        /// Subscriptions live from Awake to OnDestroy, so flags keep tracking events while the
        /// component is disabled, and those setters still write the timescale.
        /// </summary>
        private void Awake()
        {
            MessageBus.OnTutorial += OnTutorialOpen;
            MessageBus.OnTutorialContinue += OnTutorialClose;
            MessageBus.OnGamePaused += OnGamePaused;

            UIMessageBus.DraftButton += OnDraftOpen;
            // A level-up opens the same draft flag as the draft button, and DraftClosed clears it
            // whichever one opened it.
            GameplayMessageBus.LevelUp += OnDraftOpen;
            GameplayMessageBus.DraftClosed += OnDraftClose;

            GameplayMessageBus.GiveLootboxToPlayer += OnLootboxPopupOpen;
            // Claiming the critical-task lootbox is the only event that closes the lootbox popup.
            GameplayMessageBus.OnClaimCritialTaskLootbox += OnLootboxPopupClose;

            MessageBus.OnResultScreen += OnResultScreenOpen;

            // The revive button holds time stopped until the player revives.
            MessageBus.ShowReviveButton += OnReviveButtonShow;
            MessageBus.PlayerRevived += OnPlayerRevived;
        }

        private void OnEnable()
        {
            // Reapplies the current flags on re-enable, which overwrites any timescale set
            // elsewhere in the meantime, such as GameOverDelay's slow motion.
            RefreshTimescale();
        }

        private void OnDestroy()
        {
            MessageBus.OnTutorial -= OnTutorialOpen;
            MessageBus.OnTutorialContinue -= OnTutorialClose;
            MessageBus.OnGamePaused -= OnGamePaused;

            UIMessageBus.DraftButton -= OnDraftOpen;
            GameplayMessageBus.LevelUp -= OnDraftOpen;
            GameplayMessageBus.DraftClosed -= OnDraftClose;

            GameplayMessageBus.GiveLootboxToPlayer -= OnLootboxPopupOpen;
            GameplayMessageBus.OnClaimCritialTaskLootbox -= OnLootboxPopupClose;

            MessageBus.OnResultScreen -= OnResultScreenOpen;
            MessageBus.ShowReviveButton -= OnReviveButtonShow;
            MessageBus.PlayerRevived -= OnPlayerRevived;

            // Sets speed 1 directly because the flags are not cleared; going through the setters
            // would compute 0 again.
            if (IsPaused)
            {
                ForceUnpause();
            }

            // The toggle runs only when the bus reports paused, so this call can only turn pause
            // off.
            if (MessageBus.IsPaused)
            {
                MessageBus.InvokeToggleGamePause();
            }
        }


        private void OnTutorialOpen()
        {
            TutorialOpen = true;
        }


        private void OnTutorialClose()
        {
            TutorialOpen = false;
        }

        /// <summary>
        /// This flag takes its value from the event, so one handler both sets and clears it.
        /// </summary>
        private void OnGamePaused(bool isPaused)
        {
            IsGamePaused = isPaused;
        }

        private void OnDraftOpen()
        {
            IsDraftOpen = true;
        }

        private void OnDraftOpen(int amountOfChoices)
        {
            IsDraftOpen = true;
        }

        private void OnDraftClose()
        {
            IsDraftOpen = false;
        }

        private void OnLootboxPopupOpen()
        {
            IsLootboxPopupOpen = true;
        }



        private void OnLootboxPopupClose()
        {
            IsLootboxPopupOpen = false;
        }

        private void OnResultScreenOpen()
        {
            ResultScreenOpen = true;
        }

        private void OnReviveButtonShow()
        {
            ReviveButtonShown = true;
        }

        private void OnPlayerRevived()
        {
            ReviveButtonShown = false;
        }

        private void RefreshTimescale()
        {
            // Any other speed set elsewhere, like slow motion, is replaced on the next flag
            // change.
            TimescaleController.SetTimescale(IsPaused ? 0.0f : 1.0f);
        }

        private void ForceUnpause()
        {
            TimescaleController.StartTime();
        }
    }
}
