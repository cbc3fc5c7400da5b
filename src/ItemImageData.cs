using UnityEngine;

/// <summary>
/// An equipment icon of the lose modal's "now available" row, with a mark for newly available items.
/// </summary>
public class ItemImageData : BaseComponent
{
	public tk2dSprite	icon;
	public GameObject	newMark;

	public void SetEquipmentData(EquipmentData equipment, bool isNewlyAvailable)
	{
		icon.SetSprite(equipment.iconSpriteName);
		newMark.SetActive(isNewlyAvailable);
	}

	public void SetVisible(bool visible)
	{
		LocalGameObject.SetActive(visible);
	}
}
