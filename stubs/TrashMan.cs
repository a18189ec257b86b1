// Stand-in for the TrashMan object-pool plug-in: spawn hands out a pooled copy of the prefab of that
// name, making one when none is free; despawn puts it back.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class TrashMan
{
    private static Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
    private static Dictionary<string, List<GameObject>> bins = new Dictionary<string, List<GameObject>>();

    // the host's recycle bin for a prefab, with the function that makes a copy of it
    public static void manage(string name, Func<GameObject> prefab)
    {
        prefabs[name] = prefab;
        bins[name] = new List<GameObject>();
    }

    public static GameObject spawn(string name)
    {
        GameObject copy = bins[name].FirstOrDefault(o => !o.activeSelf);
        if (copy == null)
        {
            copy = prefabs[name]();
            bins[name].Add(copy);
        }
        copy.SetActive(true);
        return copy;
    }

    public static void despawn(GameObject copy)
    {
        copy.SetActive(false);
    }
}
