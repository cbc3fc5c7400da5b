using UnityEngine;

/// <summary>
/// One hero button of HeroSelectionControls. A class, so options are compared by reference.
/// </summary>
[System.Serializable]
public class HeroSelectionOption
{
	public string heroSpriteName;			// Sprite of the button when not selected
	public string heroSelectedSpriteName;	// Sprite of the button when selected
	public UnitHealthDisplay healthDisplay;	// Health bar of this hero

	// Filled by HeroSelectionControls.Init
	[System.NonSerialized]
	public int heroSpriteId;
	[System.NonSerialized]
	public int heroSelectedSpriteId;
	[System.NonSerialized]
	public ServiceAdventurerPartyMember heroData;
}
