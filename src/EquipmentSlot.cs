/// <summary>
/// Where a piece of equipment is worn. The values 0..3 index a hero's activeEquipment and
/// customEquipment arrays. The configuration names them "mainHand", "body", "head" and "offHand"
/// (EquipmentStore.SlotFromString).
/// </summary>
public enum EquipmentSlot
{
    MainHand = 0,
    Body = 1,
    Head = 2,
    OffHand = 3
}
