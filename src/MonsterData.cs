/*
 * Destroys this monster's game object at level start unless it was selected for spawning or forced
 * to spawn.
 */
using UnityEngine;

public class MonsterData : MonoBehaviour {

	public bool selectedForSpawning = false;
	public bool forceSpawning = false;
	
    public int monsterRandomizerGroup = 1;
    public int monsterRandomizerValue = 1;

	public void InitLevel() {
		if (!selectedForSpawning && !forceSpawning) {
			Destroy(gameObject);
		}
	}
}
