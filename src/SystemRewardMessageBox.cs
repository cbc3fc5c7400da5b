/*
 * Shows a random reward in a dialog and grants it when confirmed. UpdateInterface sets the icon
 * from the current prize type and writes its quantity. The OK button handler, subscribed through
 * RegisterDataEvents, logs an analytics event with the prize type and quantity, applies the prize
 * through RandomPrizeGeneratorData, plays a sound and closes the modal on this object.
 */
using UnityEngine;
using System;
 
[RequireComponent(typeof(RandomPrizeGeneratorData))]
public class SystemRewardMessageBox : BaseSystem
{
    RandomPrizeGeneratorData prizeData;
 
    public tk2dSprite rewardSprite;
	public tk2dTextMesh rewardAmount;
	public tk2dUIItem rewardOKButton;
	
    /// <summary>
    /// Sprite names looked up by name in the reward sprite's collection by UpdateInterface.
    /// </summary>
    public static string softCurrencySprite = "coinStackGold003";
    public static string hardCurrencySprite = "propDropHardCurrency";
    public static string bombSprite = "gameSceneItemPickup001";
    public static string healingPotionSprite = "gameSceneItemPickup002";
    public static string protectionPotionSprite = "gameSceneItemPickup003";
	
	protected override void Awake ()
	{
		prizeData = GetComponent<RandomPrizeGeneratorData>();
	}
  
    protected override void RegisterDataEvents()
    {
	    rewardOKButton.OnClick += OnRewardOKButtonClicked;  
    }

    protected override void UnregisterDataEvents()
    {
	    rewardOKButton.OnClick -= OnRewardOKButtonClicked;
    }
	
	protected void OnRewardOKButtonClicked()
	{
		// The event is logged before ApplyPrize, so it reports the prize as it was before being
		// applied.
		GlobalFlurryManager.logEventWithParameters(AnalyticsEvents.MenuVideoRewardCompleted, false, "Reward Type",prizeData.currentPrize.type.ToString(), "Reward Quantity",prizeData.currentPrize.quantity.ToString());
		
		prizeData.ApplyPrize();
		
		MainEngine.PlaySoundForward();
		GetComponent<ModalData>().CloseModal();
	}
	
	public void UpdateInterface()
	{
        // Prize types without a case here keep whatever sprite was shown before, while the amount
        // below is always updated.
        switch (prizeData.currentPrize.type) {
             case PrizeType.SoftCurrency:
                rewardSprite.spriteId = rewardSprite.GetSpriteIdByName(softCurrencySprite);
                break;
             case PrizeType.HardCurrency:
                rewardSprite.spriteId = rewardSprite.GetSpriteIdByName(hardCurrencySprite);
                break;
             case PrizeType.Bomb:
                rewardSprite.spriteId = rewardSprite.GetSpriteIdByName(bombSprite);
                break;
             case PrizeType.HealingPotion:
                rewardSprite.spriteId = rewardSprite.GetSpriteIdByName(healingPotionSprite);
                break;
             case PrizeType.ProtectionPotion:
                rewardSprite.spriteId = rewardSprite.GetSpriteIdByName(protectionPotionSprite);
                break;
		}
		
		tk2dTextMeshExt.SetText ( rewardAmount, prizeData.currentPrize.quantity.ToString());
    }
}
