/// <summary>
/// The look shared by the health and item-count bars (UnitHealthDisplay): the sprite of a normal
/// bar, the sprite of a low one and the ratio at or under which a bar is low. CacheSpriteId
/// resolves the sprite names once, before the bars use them.
/// </summary>
[System.Serializable]
public class HealthDisplaySettings
{
    public tk2dSpriteCollectionData spriteCollection;
    public string normalSpriteName;
    public string lowSpriteName;
    public float lowRatio = 0.25f;

    protected int normalSpriteId = -1;
    protected int lowSpriteId = -1;

    public void CacheSpriteId()
    {
        normalSpriteId = FindSpriteId(normalSpriteName);
        lowSpriteId = FindSpriteId(lowSpriteName);
    }

    /// <summary>
    /// The sprite for a bar filled to this ratio, or -1 to keep the bar's own sprite.
    /// </summary>
    public int GetSpriteId(float ratio)
    {
        return (ratio <= lowRatio && lowSpriteId >= 0) ? lowSpriteId : normalSpriteId;
    }

    protected int FindSpriteId(string spriteName)
    {
        return (spriteCollection == null || string.IsNullOrEmpty(spriteName)) ? -1 : spriteCollection.GetSpriteIdByName(spriteName);
    }
}
