using UnityEngine;

/// <summary>
/// The game's shared state, PlayerPrefs keys, scene names and store settings.
/// </summary>
public static class Constant
{
    // 1-based: LevelLoader uses Selected_Level - 1 as its index.
    public static int Selected_Level = 1;

    public static string CurrentScene;

    public static int currentLevel = 1;

    public static int NumberOfLevelUnlock;

    public static bool Isnext;

    public static float CurrentXP;

    public static float MaxXp = 150f;

    public static int Playerlevel = 1;

    public static int LevelBaseCoins;

    public static bool IsNextLevelUnlock;

    // PlayerPrefs keys.
    public const string level = "level";

    public const string PlayerCoins = "PlayerCoins";

    public const string HomeScreen = "HomeScreen";

    public const string LoadingScreen = "LoadingScreen";

    public const string GameplayScreen = "GameplayScreen";

    public const string Package_Name = "com.example.cargame";

    public const string More_App_URL = "market://search?q=pub:Example";

    public const string InApp_UnlockAllLevels = "unlockalllevels";

    public const string InApp_RemoveAds = "removeads";

    // The coins that unlocking the next level costs.
    public const int NextLevelUnlockValue = 500;

    // A true status means muted.
    public static bool GetSoundStatus()
    {
        return PlayerPrefs.GetInt("SoundStatus") == 1;
    }

    public static void SetSoundStatus(bool muted)
    {
        PlayerPrefs.SetInt("SoundStatus", muted ? 1 : 0);
    }

    public static bool GetMusicStatus()
    {
        return PlayerPrefs.GetInt("MusicStatus") == 1;
    }

    public static void SetMusicStatus(bool muted)
    {
        PlayerPrefs.SetInt("MusicStatus", muted ? 1 : 0);
    }
}
