using UnityEngine;

/// <summary>
/// One equipment row of the team setup lists, built from the unlocked or the locked prefab. A locked
/// row also carries UnlockItemData and SystemUnlockItem; its lockedContent (requirements and unlock
/// buttons) is hidden once the item is unlocked.
/// </summary>
public class ItemPanelData : BaseComponent
{
	public int			listIndex;			// 0-based row in its class list
	public int			equipmentUID;
	public bool			isUnlocked;			// Only unlocked rows can be tapped to equip

	public tk2dSprite	icon;
	public tk2dTextMesh	nameLabel;
	public tk2dTextMesh	costLabel;			// Gold cost of the item per expedition
	public GameObject	equippedBadge;
	public GameObject	customBadge;
	public GameObject	hintArrow;			// Tutorial arrow
	public GameObject	lockedContent;		// Optional, shown only while locked

	public void SetEquipmentData(EquipmentData equipment)
	{
		equipmentUID = equipment.uid;
		isUnlocked = equipment.IsUnlocked();

		icon.SetSprite(equipment.iconSpriteName);
		nameLabel.SetText(equipment.name);
		costLabel.SetText(equipment.goldCost.ToString());

		if (lockedContent != null)
		{
			lockedContent.SetActive(!isUnlocked);
		}

		// A locked row shows what the item needs.
		UnlockItemData unlockData = GetComponent<UnlockItemData>();
		if (unlockData != null)
		{
			unlockData.UpdateUnlockInfo(equipment);
		}
	}

	public void ShowEquippedBadge(bool show)
	{
		equippedBadge.SetActive(show);
	}

	public void ShowCustomBadge(bool show)
	{
		customBadge.SetActive(show);
	}
}
