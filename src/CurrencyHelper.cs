/*
 * Keeps the player's currency balance in PlayerPreferences and announces each change on
 * GameplayMessageBus as a signed delta, which is negative for payments.
 */
using Core.Loading;
using Core.Messaging;

namespace GameState
{
    public static class CurrencyHelper
    {
        public static int GetCurrencyAmount()
        {
            return PlayerPreferences.currency;
        }

        public static void AddCurrency(int amount)
        {
            PlayerPreferences.currency += amount;
            GameplayMessageBus.InvokeOnPlayerGetCurrency(amount);
        }

        public static bool PayCurrency(int amount)
        {
            // A payment larger than the balance is refused with nothing changed; e.g. balance 30:
            // paying 50 returns false and leaves 30, paying 30 succeeds and leaves 0.
            if (GetCurrencyAmount() < amount)
            {
                return false;
            }

            PlayerPreferences.currency -= amount;
            GameplayMessageBus.InvokeOnPlayerGetCurrency(-amount);
            return true;
        }
    }
}
