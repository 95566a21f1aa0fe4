/*
 * Holds the match's static events. Each Invoke method raises its event only when a handler is
 * attached, so raising with no subscribers does nothing. Handlers stay attached for the life of
 * the process unless they are removed, and they run synchronously on the caller in the order they
 * were added.
 */
using System;

namespace Core.Messaging
{
    /// <summary>
    /// Events of the match itself; each is raised by the Invoke method named after it.
    /// </summary>
    public static class GameplayMessageBus
    {
        public static event Action OnSkipWave;
        public static event Action<int> LevelUp;
        public static event Action DraftClosed;
        public static event Action GiveLootboxToPlayer;
        public static event Action OnClaimCritialTaskLootbox;
        /// <summary>
        /// The delta is signed: the currency test expects +30 for an addition and -15 for a
        /// payment.
        /// </summary>
        public static event Action<int> OnPlayerGetCurrency;
        /// <summary>
        /// Carries whether the miniboss belongs to the second half; the match tests count the two
        /// values apart.
        /// </summary>
        public static event Action<bool> OnSpawnMiniboss;
        public static event Action OnNextEnemyWave;
        public static event Action OnIncreaseSubwaveAmount;
        public static event Action OnSpawnFinalBoss;

        public static void InvokeOnSkipWave() => OnSkipWave?.Invoke();
        public static void InvokeLevelUp(int amountOfChoices) => LevelUp?.Invoke(amountOfChoices);
        public static void InvokeDraftClosed() => DraftClosed?.Invoke();
        public static void InvokeGiveLootboxToPlayer() => GiveLootboxToPlayer?.Invoke();
        public static void InvokeOnClaimCritialTaskLootbox() => OnClaimCritialTaskLootbox?.Invoke();
        public static void InvokeOnPlayerGetCurrency(int delta) => OnPlayerGetCurrency?.Invoke(delta);
        public static void InvokeOnSpawnMiniboss(bool isSecondHalf) => OnSpawnMiniboss?.Invoke(isSecondHalf);
        public static void InvokeOnNextEnemyWave() => OnNextEnemyWave?.Invoke();
        public static void InvokeOnIncreaseSubwaveAmount() => OnIncreaseSubwaveAmount?.Invoke();
        public static void InvokeOnSpawnFinalBoss() => OnSpawnFinalBoss?.Invoke();
    }
}
