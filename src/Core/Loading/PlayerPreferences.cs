using UnityEngine;

namespace Core.Loading
{
    /// <summary>
    /// The player's saved values, read from PlayerPrefs on first use; Save writes them back.
    /// </summary>
    public static class PlayerPreferences
    {
        public static int currency = PlayerPrefs.GetInt(nameof(currency));
        public static bool hasPlayedAtLeastOnce = PlayerPrefs.GetInt(nameof(hasPlayedAtLeastOnce)) == 1;

        public static void Save()
        {
            PlayerPrefs.SetInt(nameof(currency), currency);
            PlayerPrefs.SetInt(nameof(hasPlayedAtLeastOnce), hasPlayedAtLeastOnce ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
}
