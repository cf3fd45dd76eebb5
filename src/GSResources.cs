/*
 * Every load goes through Resources, so paths are relative to a Resources folder and have no
 * extension.
 */
using UnityEngine;

// Loads the game's assets.
public static class GSResources
{
    public static T Load<T>(string path) where T : Object
    {
        return Resources.Load<T>(path);
    }

    public static Object Load(string path)
    {
        return Resources.Load(path);
    }
}
