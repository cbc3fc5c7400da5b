using UnityEngine;

/// <summary>
/// Marks something a hero can act on (chest, trap, McGuffin, attackable). The hero's
/// AdventurerInteraction components decide what can be done with it. SelectorData is its reticle,
/// shown while it is a hero's target; a child SelectorData is used when none is set.
/// </summary>
public class InteractableData : MonoBehaviour
{
    [SerializeField]
    protected SelectorData selectorData;

    public SelectorData SelectorData
    {
        get { return selectorData; }
    }

    protected void Awake()
    {
        if (selectorData == null)
        {
            selectorData = GetComponentInChildren<SelectorData>();
        }
    }
}
