/*
 * Instantiates each treasure prefab as a child at a random local offset from -32 to 32 on X and Y.
 */
using UnityEngine;

public class TreasureData : MonoBehaviour
{
    public int treasureValue = 0;
    public GameObject[] treasures;

    public void InitLevel()
    {
        foreach (GameObject treasure in treasures)
        {
            GameObject go = (GameObject)Instantiate(treasure);
            go.transform.parent = this.transform;
            go.transform.localPosition = new Vector3(Random.value*64 - 32, Random.value*64-32, 0);
        }
    }
}
