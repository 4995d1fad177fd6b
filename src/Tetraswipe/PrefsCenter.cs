/*
 * Wraps Unity's PlayerPrefs in typed static properties, each stored under a key spelled like its
 * property. A key never written reads as 0, false or an empty string, so a fresh install starts
 * with zero counts, no coins, no high score and no saved game. Every setter writes through at
 * once, and nothing here calls PlayerPrefs.Save.
 */
using UnityEngine;

namespace Tetraswipe
{
    /// <summary>
    /// Every stored value of the game, each under its own PlayerPrefs key. Flags are stored as 0 or
    /// 1.
    /// </summary>
    public static class PrefsCenter
    {
        public static int AppStartCount
        {
            get { return PlayerPrefs.GetInt("AppStartCount"); }
            set { PlayerPrefs.SetInt("AppStartCount", value); }
        }

        public static int GameStartCount
        {
            // RateManager shows its panel only when this count is above 0 and a multiple of
            // gameStartsBetweenRatePanels, e.g. 5, 10 or 15 with the default of 5.
            get { return PlayerPrefs.GetInt("GameStartCount"); }
            set { PlayerPrefs.SetInt("GameStartCount", value); }
        }

        public static int GamesCompleteQTY
        {
            get { return PlayerPrefs.GetInt("GamesCompleteQTY"); }
            set { PlayerPrefs.SetInt("GamesCompleteQTY", value); }
        }

        /// <summary>
        /// Only the ZEN mode has a stored high score in this class.
        /// </summary>
        public static int HighScoreZen
        {
            get { return PlayerPrefs.GetInt("HighScoreZen"); }
            set { PlayerPrefs.SetInt("HighScoreZen", value); }
        }

        public static int Coins
        {
            get { return PlayerPrefs.GetInt("Coins"); }
            set { PlayerPrefs.SetInt("Coins", value); }
        }

        public static bool VKLoggedIn
        {
            // Any stored number other than 1 reads as false.
            get { return PlayerPrefs.GetInt("VKLoggedIn") == 1; }
            set { PlayerPrefs.SetInt("VKLoggedIn", value ? 1 : 0); }
        }

        public static bool SaveGameUnfinishedGame
        {
            // The SaveGame keys are separate entries, so a save is only consistent if all of them
            // are written together.
            get { return PlayerPrefs.GetInt("SaveGameUnfinishedGame") == 1; }
            set { PlayerPrefs.SetInt("SaveGameUnfinishedGame", value ? 1 : 0); }
        }

        public static int SaveGameMove
        {
            get { return PlayerPrefs.GetInt("SaveGameMove"); }
            set { PlayerPrefs.SetInt("SaveGameMove", value); }
        }

        public static int SaveGameMulticolorBonus
        {
            get { return PlayerPrefs.GetInt("SaveGameMulticolorBonus"); }
            set { PlayerPrefs.SetInt("SaveGameMulticolorBonus", value); }
        }

        public static int SaveGameRemoveBonus
        {
            get { return PlayerPrefs.GetInt("SaveGameRemoveBonus"); }
            set { PlayerPrefs.SetInt("SaveGameRemoveBonus", value); }
        }

        public static int SaveGameScore
        {
            get { return PlayerPrefs.GetInt("SaveGameScore"); }
            set { PlayerPrefs.SetInt("SaveGameScore", value); }
        }

        public static string SaveGameNextTiles
        {
            get { return PlayerPrefs.GetString("SaveGameNextTiles"); }
            set { PlayerPrefs.SetString("SaveGameNextTiles", value); }
        }

        public static string SaveGameTiles
        {
            get { return PlayerPrefs.GetString("SaveGameTiles"); }
            set { PlayerPrefs.SetString("SaveGameTiles", value); }
        }
    }
}
