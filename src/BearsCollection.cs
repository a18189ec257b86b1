using UnityEngine;

public class BearsCollection : MonoBehaviour
{
    // takes the previous level's bears away, back to TrashMan
    public void clear()
    {
        foreach (Bear bear in GetComponentsInChildren<Bear>())
        {
            TrashMan.despawn(bear.gameObject);
        }
    }
}
