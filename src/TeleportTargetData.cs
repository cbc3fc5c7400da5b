/*
 * A teleport destination that, if Init finds it unlinked, destroys each object in
 * linkedAccesibleObjects and then itself.
 */
using UnityEngine;

public class TeleportTargetData: MonoBehaviour
{
    public bool isLinked;
    public GameObject[] linkedAccesibleObjects;

    public void Init()
    {
        if (!isLinked)
        {
            foreach (GameObject linkedObject in linkedAccesibleObjects)
            {
                Destroy(linkedObject);
            }
            Destroy(gameObject);
        }
    }
}
