using UnityEngine;

/// <summary>
/// Shows one MacGuffin, set by id: its sprite (the icon, or the in-level sprite) and optionally its
/// localized name. The tier comes from the MacGuffin configuration.
/// </summary>
public class MacGuffinDescriptionData : BaseComponent
{
	public int			id;
	public tk2dSprite	sprite;				// Defaults to the tk2dSprite on this object
	public tk2dTextMesh	nameLabel;			// Optional
	public bool			useGameSprite;		// In-level sprite instead of the UI icon

	/// <summary>
	/// Tier of the MacGuffin, 0 for an unknown id.
	/// </summary>
	public int tier
	{
		get
		{
			MacGuffinDescription description = MainEngine.MacGuffins.GetMacGuffin(id);
			return description != null ? description.tier : 0;
		}
	}

	protected tk2dSprite Sprite
	{
		get
		{
			if (sprite == null)
			{
				sprite = GetComponent<tk2dSprite>();
			}
			return sprite;
		}
	}

	public void UpdateMacGuffin()
	{
		MacGuffinDescription description = MainEngine.MacGuffins.GetMacGuffin(id);
		if (description == null)
		{
			Debug.LogWarning("Unknown MacGuffin " + id);
			return;
		}

		UpdateMacGuffinSprite(useGameSprite ? description.gameSpriteName : description.iconSpriteName);
		if (nameLabel != null)
		{
			nameLabel.SetText(LocalizationManager.String(description.nameId));
		}
	}

	/// <summary>
	/// Shows a given sprite, e.g. the "macGuffinNull" placeholder.
	/// </summary>
	public void UpdateMacGuffinSprite(string spriteName)
	{
		Sprite.SetSprite(spriteName);
	}

	public void SetVisible(bool visible)
	{
		LocalGameObject.SetActive(visible);
	}
}
