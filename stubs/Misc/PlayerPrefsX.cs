// Stand-in for ArrayPrefs2 (PlayerPrefsX): int arrays kept in PlayerPrefs as comma-joined strings.
using UnityEngine;
public static class PlayerPrefsX
{
    public static void SetIntArray(string key, int[] intArray) => PlayerPrefs.SetString(key, string.Join(",", intArray));
    public static int[] GetIntArray(string key)
    {
        string s = PlayerPrefs.GetString(key);
        return string.IsNullOrEmpty(s) ? new int[0] : System.Array.ConvertAll(s.Split(','), int.Parse);
    }
}
