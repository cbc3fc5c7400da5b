/// <summary>
/// One stat boost of a piece of equipment: which stat, and by how much. A value type, so a
/// field of it is usable without construction (None, 0).
/// </summary>
[System.Serializable]
public struct EquipmentBoost
{
    public EquipmentBoostType type;
    public float power;
}
