/*
 * Carries a trap's randomizer group and value. InitLevel destroys the object unless it is selected
 * for spawning or forced to spawn.
 */
using UnityEngine;

public class TrapRandomizerData : MonoBehaviour
{
    public int trapRandomizerGroup = 1;
    public int trapRandomizerValue = 1;

    public bool selectedForSpawning = false;
    public bool forceSpawning = false;

    public void InitLevel()
    {
        if (!this.selectedForSpawning && !this.forceSpawning)
        {
            Destroy(gameObject);
        }
    }
}
