/*
 * Picks the teleport destination: a random candidate when any exist, otherwise the preset one. It
 * marks that destination linked, and with no destination the trap destroys itself. This must run
 * before TeleportTargetData.Init, which destroys unlinked targets.
 */
using UnityEngine;

public class TeleportTrapData : MonoBehaviour
{
    public TeleportTargetData teleportLocation;
    public TeleportTargetData[] teleportPotentialLocations;    
    public float activationDelay;
    public string[] frameNames;
    public string inactiveFrameName;
    
    public void Init()
    {      

        if (teleportPotentialLocations.Length > 0)
        {
            teleportLocation = teleportPotentialLocations[Random.Range(0, teleportPotentialLocations.Length)];
        }

        if (teleportLocation == null)
        {
            Destroy(gameObject);
            return;
        }
        teleportLocation.isLinked = true;
    }
}
