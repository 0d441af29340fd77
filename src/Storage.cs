/*
 * A static wrapper over PlayerPrefs that keeps the best score, the sound and vibration settings
 * and the chosen ball, hoop and net ids in static fields. Init marks the default items and the
 * first three challenges as unlocked, then Fetch fills those fields.
 */
using UnityEngine;

public class Storage
{
    public static int bestScore = 0;
    public static int sound = 1;
    public static int vibration = 1;

    public static string ball = "Ball";
    public static string hoop = "Hoop";
    public static string net = "Net";

    public static void Init()
    {
        Save("Ball", true);
        Save("Hoop", true);
        Save("Net", true);
        Save("NoNet", true);

        Save("challenge_unlocked_1", true);
        Save("challenge_unlocked_2", true);
        Save("challenge_unlocked_3", true);

        Fetch();
    }

    #region SAVE
    public static void Save(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        Fetch();
    }

    public static void Save(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        Fetch();
    }

    /// <summary>
    /// Bools are stored as the ints 1 or 0 and do not call Fetch, because none of the fields it
    /// fills comes from a bool key.
    /// </summary>
    public static void Save(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }
    #endregion

    #region GET
    /// <summary>
    /// A missing key reads as 0, so anything never saved counts as false, that is, locked.
    /// </summary>
    public static bool GetBool(string key)
    {
        return PlayerPrefs.GetInt(key, 0) == 1;
    }

    public static int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key, 0);
    }
    #endregion

    public static void Fetch()
    {
        bestScore = PlayerPrefs.GetInt("bestScore", 0);
        sound = PlayerPrefs.GetInt("sound", 1);
        vibration = PlayerPrefs.GetInt("vibration", 1);

        ball = PlayerPrefs.GetString("ball", "Ball");
        hoop = PlayerPrefs.GetString("hoop", "Hoop");
        net = PlayerPrefs.GetString("net", "Net");
    }
}
