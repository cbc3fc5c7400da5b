/*
 * Drives the team setup screen end to end. Each test boots a fresh install and may edit the
 * player's progress. It then opens the scene through MainEngine, which builds it with BuildScene,
 * and Open returns the scene's SystemTeamSetupController. The tests press buttons with
 * SimulateClick and touch equipment panels with Tap, then check saved progress, currencies,
 * labels, sprites, posted sound events and reported achievements. BuildScene relies on Fill, which
 * reflects over public fields and gives a new child widget to every field still empty, so the
 * prefabs and tutorial steps set by hand first are kept.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using SmoothMoves;
using UnityEngine;
using Xunit;

// Team setup screen (issue 7): the "teamsetup" scene is built as the editor holds it (root with TeamSetupScene and
// SystemTeamSetupController, its widgets, prefabs and modals) and reached through MainEngine as the game does.
public class TeamSetupTests
{
	/// <summary>
	/// Equipment uids shared by the tests. TankHead1 is a tank head that can be equipped once it is
	/// unlocked. TankMainHand1 needs MacGuffin 100, and its panel reads "0/1" when none is held.
	/// TankMainHand2 reads "1/2" when one MacGuffin 200 is held. The basic tank gear that these
	/// replace is 1003 for the head and 1000 for the main hand.
	/// </summary>
	const int TankHead1 = 1013, TankMainHand1 = 1010, TankMainHand2 = 1020;

	[Fact]
	public void HeroButtonsShowThatHeroNameListHighlightAndStats()
	{
		// On a fresh install the tank is shown first, and its off-hand slot reads +5.
		SystemTeamSetupController c = Open();
		Assert.True(c.animationTank.gameObject.activeSelf);
		Assert.Equal("+5", c.offHandSlotValue.text);

		// Switching to range changes every per-hero widget together: the animation, name text,
		// highlight, equipment list, the list the scroll view drives, the stat shown (crit rather
		// than block or magic) and the slot icons.
		c.buttonRange.SimulateClick();
		Assert.Equal("+15", c.offHandSlotValue.text);
		Assert.Equal(HeroClass.Range, c.selectedHeroClass);
		Assert.True(c.animationRange.gameObject.activeSelf && !c.animationTank.gameObject.activeSelf && !c.animationMagic.gameObject.activeSelf);
		Assert.True(c.archerNameText.renderer.enabled && !c.knightNameText.renderer.enabled && !c.wizardNameText.renderer.enabled);
		Assert.True(c.selectedRange.renderer.enabled && !c.selectedTank.renderer.enabled && !c.selectedMagic.renderer.enabled);
		Assert.True(c.equipmentListContentRange.activeSelf && !c.equipmentListContentTank.activeSelf && !c.equipmentListContentMagic.activeSelf);
		Assert.Same(c.equipmentListContentRange, c.scrollList.contentContainer);
		Assert.True(c.critStatsValue.activeSelf && !c.blockStatsValue.activeSelf && !c.magicStatsValue.activeSelf);
		Assert.Equal(MainEngine.PlayerProgress.RangeState.criticalFactor.ToString(), c.textCritValue.text);
		Assert.Equal("icon_range_head_0", c.headSlotIcon.CurrentSprite.name);
		// Open clears posted sound events, so this one comes from the hero switch.
		Assert.Contains(AkSoundEngine.PostedEvents, e => e.Name == "changeCharacterSoundEvent");

		c.buttonMagic.SimulateClick();
		Assert.True(c.animationMagic.gameObject.activeSelf && c.wizardNameText.renderer.enabled && c.magicStatsValue.activeSelf);
		Assert.Equal("icon_magic_head_0", c.headSlotIcon.CurrentSprite.name);
	}

	[Fact]
	public void EquipmentListsHoldTierTitlesAndUnlockedOrLockedPanelsWithMacGuffinCounts()
	{
		// Only MacGuffin 200 is held, and on a fresh install only tier-0 items start unlocked.
		SystemTeamSetupController c = Open(p => p.MacGuffins[200] = 1);

		// The true argument includes inactive children, which matters because the lists of the
		// heroes not shown are inactive.
		string[] titles = c.equipmentListContentTank.GetComponentsInChildren<ListTitleData>(true).Select(t => t.title.text).ToArray();
		Assert.Equal(new[] { "Tier 1", "Tier 2", "Tier 3" }, titles);
		ItemPanelData[] panels = c.equipmentListContentTank.GetComponentsInChildren<ItemPanelData>(true);
		Assert.Equal(16, panels.Length);
		// Panels are numbered 0 to 15 in list order across all three tiers, and listIndex later
		// decides scroll positions.
		Assert.Equal(Enumerable.Range(0, 16), panels.Select(p => p.listIndex));
		Assert.All(panels, p => Assert.Equal(MainEngine.Equipments.GetEquipement(p.equipmentUID).tier == 0, p.isUnlocked));
		// Exactly the locked panels carry an UnlockItemData, because only the locked prefab built
		// in PanelPrefab has one.
		Assert.All(panels, p => Assert.Equal(p.isUnlocked, p.GetComponent<UnlockItemData>() == null));

		UnlockItemData needs100 = Panel(c, TankMainHand1).GetComponent<UnlockItemData>();
		Assert.Equal("0/1", needs100.macGuffinCount[0].text);
		// With none of the needed MacGuffin held, neither the unlock button nor the gem purchase
		// button shows.
		Assert.False(needs100.unlock.activeSelf || needs100.buyUnlock.activeSelf);
		UnlockItemData oneShort = Panel(c, TankMainHand2).GetComponent<UnlockItemData>();
		Assert.Equal("1/2", oneShort.macGuffinCount[0].text);
		// With one of the two MacGuffins held, the gem purchase button shows instead of the plain
		// unlock.
		Assert.True(oneShort.buyUnlock.activeSelf && !oneShort.unlock.activeSelf);
		Assert.Equal("1", c.tankTier2MacGuffinCount.text);
		// In this state the tank tab shows its gem badge rather than its plain new badge.
		Assert.True(c.newBadgeTankGems.activeSelf && !c.newBadgeTank.activeSelf);
		Assert.Equal(3, c.equipmentListContentMagic.GetComponentsInChildren<ListTitleData>(true).Length);
		Assert.Equal(16, c.equipmentListContentRange.GetComponentsInChildren<ItemPanelData>(true).Length);
	}

	[Fact]
	public void TappingAnUnlockedPanelEquipsItAndSlotButtonsScrollToIt()
	{
		// TutorialDone skips the tutorial, which otherwise blocks equipping on tap, as the
		// tutorial test shows.
		SystemTeamSetupController c = Open(p => { p.UnlockedEquipment.Add(TankHead1); TutorialDone(p); });
		ItemPanelData basic = Panel(c, 1003), head = Panel(c, TankHead1);
		// 120 is the cost with every hero in basic gear.
		Assert.Equal("120", c.expeditionCostButtonText.text);

		// Tap defaults to a 0.05 s touch with no drag, which is under BuildScene's tapTime and
		// touchThreshold, so it counts as a selection.
		Tap(head.GetComponent<tk2dUIItem>());

		CharacterSaveState tank = MainEngine.PlayerProgress.TankState;
		Assert.Equal(TankHead1, tank.activeEquipment[(int)EquipmentSlot.Head].uid);
		Assert.Contains(c.animationTank.TextureSwaps, s => s.boneName == "Helmet" && s.newAtlasName == "tank_head_1");
		Assert.Equal("icon_tank_head_1", c.headSlotIcon.CurrentSprite.name);
		// Equipping the head raises the tank cost from 40 to 70, and the same 30 shows in the
		// expedition total, which goes from 120 to 150.
		Assert.Equal("+20", c.headSlotValue.text);
		Assert.Equal("40", c.headSlotCost.text);
		Assert.Equal(tank.maxHealth.ToString(), c.textHealthValue.text);
		Assert.Equal("70", c.tankCost.text);
		Assert.Equal("150", c.expeditionCostButtonText.text);
		Assert.True(head.equippedBadge.activeSelf && !basic.equippedBadge.activeSelf);
		Assert.Contains(Social.ReportedProgress, r => r.Id == "equip_head");
		// A count of exactly one guards against a single tap equipping twice.
		Assert.Equal(1, AkSoundEngine.PostedEvents.Count(e => e.Name == "equipSoundEvent"));

		c.headSlotButton.SimulateClick();
		// The slot button scrolls the list to the equipped panel. The expected value is listIndex
		// * 112 + 28.8 divided by the scrollable length, which is content length minus visible
		// length, giving a fraction of the scroll range.
		float expected = (head.listIndex * 112f + 28.8f) / (c.scrollList.ContentLength - c.scrollList.VisibleAreaLength);
		Assert.Equal(expected, c.scrollList.Value, 4);
		Assert.True(c.scrollList.Value > 0f);
	}

	[Fact]
	public void OnlyAQuickStillTouchEquips()
	{
		SystemTeamSetupController c = Open(p => { p.UnlockedEquipment.Add(TankHead1); TutorialDone(p); });
		// None of the next three touches may equip, each judged against BuildScene's settings: 0.5
		// s exceeds tapTime 0.3, a 40 unit drag exceeds touchThreshold 20, and the third panel is
		// still locked.
		tk2dUIItem head = Panel(c, TankHead1).GetComponent<tk2dUIItem>();

		Tap(head, 0.5f);                 // held past tapTime
		Tap(head, 0.05f, 40f);           // dragged past touchThreshold
		Tap(Panel(c, TankMainHand1).GetComponent<tk2dUIItem>()); // locked
		// Head and main hand stay on the basic 1003 and 1000.
		Assert.Equal(1003, MainEngine.PlayerProgress.TankState.activeEquipment[(int)EquipmentSlot.Head].uid);
		Assert.Equal(1000, MainEngine.PlayerProgress.TankState.activeEquipment[(int)EquipmentSlot.MainHand].uid);

		Tap(head);
		Assert.Equal(TankHead1, MainEngine.PlayerProgress.TankState.activeEquipment[(int)EquipmentSlot.Head].uid);
	}

	[Fact]
	public void UnlockingWithMacGuffinsSpendsThemSavesAndReportsTheTier()
	{
		SystemTeamSetupController c = Open(p =>
		{
			TutorialDone(p);
			p.MacGuffins[100] = 1;
			// With the other tank items already unlocked, unlocking TankMainHand1 is expected to
			// also report the tier1_knight achievement.
			foreach (int uid in new[] { 1011, 1012, TankHead1 }) p.UnlockedEquipment.Add(uid);
		});
		ItemPanelData panel = Panel(c, TankMainHand1);
		UnlockItemData unlock = panel.GetComponent<UnlockItemData>();
		// Holding MacGuffin 100 makes an unlock available, which turns on the tank's new badge.
		Assert.True(c.newBadgeTank.activeSelf);

		// SimulateClick returns whether the click went through; a hidden button returns false, as
		// the refusal test shows.
		Assert.True(unlock.unlock.GetComponent<tk2dUIItem>().SimulateClick());

		Assert.Contains(TankMainHand1, MainEngine.PlayerProgress.UnlockedEquipment);
		Assert.Equal(0, MainEngine.PlayerProgress.MacGuffins[100]);
		Assert.True(panel.isUnlocked && !panel.lockedContent.activeSelf);
		Assert.True(MainEngine.PlayerProgress.CompletionState.didUnlockGear);
		// A fresh PlayerProgress loaded from storage shows that the unlock and the flag were
		// saved, not only changed in memory.
		PlayerProgress saved = new PlayerProgress();
		saved.Load();
		Assert.Contains(TankMainHand1, saved.UnlockedEquipment);
		Assert.True(saved.CompletionState.didUnlockGear);
		Assert.Contains(Social.ReportedProgress, r => r.Id == "first_unlock");
		Assert.Contains(Social.ReportedProgress, r => r.Id == "tier1_knight");
		Assert.Contains(FlurryAndroid.LoggedEvents, e => e.Name == AnalyticsEvents.EquipmentUnlocked);
		Assert.Contains(AkSoundEngine.PostedEvents, e => e.Name == "unlockSoundEvent");
		Assert.False(c.newBadgeTank.activeSelf);

		// The new panel equips on one tap, once.
		Tap(panel.GetComponent<tk2dUIItem>());
		Assert.Equal(TankMainHand1, MainEngine.PlayerProgress.TankState.activeEquipment[(int)EquipmentSlot.MainHand].uid);
		Assert.Equal(1, AkSoundEngine.PostedEvents.Count(e => e.Name == "equipSoundEvent"));
	}

	[Fact]
	public void TheMissingMacGuffinIsBoughtWithGemsThroughItsModal()
	{
		// One MacGuffin 200 is held, so TankMainHand2 is one short and offers the gem purchase.
		SystemTeamSetupController c = Open(p => { TutorialDone(p); p.MacGuffins[200] = 1; });
		ItemPanelData panel = Panel(c, TankMainHand2);

		Assert.True(panel.GetComponent<UnlockItemData>().buyUnlock.GetComponent<tk2dUIItem>().SimulateClick());
		Assert.True(c.modalMissingMacGuffinDef.modalData.IsOpen);
		Assert.Equal(200, c.modalMissingMacGuffinDef.macGuffin.id);
		Assert.Equal(MainEngine.Prices.MacGuffins[1].ToString(), c.modalMissingMacGuffinDef.unlockCost.text);

		c.modalMissingMacGuffinDef.buttonUnlock.button.SimulateClick();
		Assert.Contains(TankMainHand2, MainEngine.PlayerProgress.UnlockedEquipment);
		Assert.Equal(0, MainEngine.PlayerProgress.MacGuffins[200]);
		// A fresh install holds 35 premium gems, as the modal test checks. The balance after
		// buying is therefore 35 minus the price the modal showed, and the held MacGuffin 200 is
		// spent as well.
		Assert.Equal(35 - MainEngine.Prices.MacGuffins[1], MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium));
		Assert.Equal((35 - MainEngine.Prices.MacGuffins[1]).ToString(), c.premiumCurrencyValue.Text);
		Assert.False(c.modalMissingMacGuffinDef.modalData.IsOpen);
		Assert.True(panel.isUnlocked);
	}

	[Fact]
	public void AGemUnlockSpendsTheHeldMacGuffinsWhenTheMissingOneWasNeverFound()
	{
		// Two MacGuffins 300 are held, and 201 has no dictionary entry at all, which is the
		// never-found case.
		SystemTeamSetupController c = Open(p => { TutorialDone(p); p.MacGuffins[300] = 2; });
		Assert.False(MainEngine.PlayerProgress.MacGuffins.ContainsKey(201));

		Panel(c, 1030).GetComponent<UnlockItemData>().buyUnlock.GetComponent<tk2dUIItem>().SimulateClick();
		c.modalMissingMacGuffinDef.buttonUnlock.button.SimulateClick();

		Assert.Contains(1030, MainEngine.PlayerProgress.UnlockedEquipment);
		// The held MacGuffins are spent too, while the gems drop by the single price
		// MacGuffins[1].
		Assert.Equal(0, MainEngine.PlayerProgress.MacGuffins[300]);
		Assert.Equal(35 - MainEngine.Prices.MacGuffins[1], MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium));
	}

	[Fact]
	public void AReturningPlayerSeesTheFirstUnlockableItemOfAnotherHero()
	{
		// MacGuffin 102 is held and 1012 is unlocked, with the tutorial done, as for a returning
		// player.
		SystemTeamSetupController c = Open(p => { TutorialDone(p); p.MacGuffins[102] = 1; p.UnlockedEquipment.Add(1012); });

		ItemPanelData jerkin = Panel(c, 2012);
		// Opening selects the range hero rather than the default tank and scrolls its list to
		// panel 2012.
		Assert.Equal(HeroClass.Range, c.selectedHeroClass);
		float expected = (jerkin.listIndex * 112f + 28.8f) / (c.scrollList.ContentLength - c.scrollList.VisibleAreaLength);
		Assert.True(expected > 0f);
		Assert.Equal(expected, c.scrollList.Value, 4);
		// With the tutorial done, the panel shows no hint arrow.
		Assert.False(jerkin.GetComponent<UnlockItemData>().hintArrow.activeSelf);
	}

	[Fact]
	public void UnlockIsRefusedWithoutMacGuffinsOrGems()
	{
		SystemTeamSetupController c = Open(p => { TutorialDone(p); p.MacGuffins[200] = 1; });
		// 30 of the 35 starting gems are spent, so 5 remain.
		MainEngine.CurrencyManager.SpendCurrency(CurrencyType.Premium, 30);

		// No MacGuffin 100: the unlock button is hidden and cannot be pressed.
		UnlockItemData none = Panel(c, TankMainHand1).GetComponent<UnlockItemData>();
		Assert.False(none.unlock.GetComponent<tk2dUIItem>().SimulateClick());

		// One MacGuffin short and 5 gems for a price of 10: the store opens on gems instead.
		Panel(c, TankMainHand2).GetComponent<UnlockItemData>().buyUnlock.GetComponent<tk2dUIItem>().SimulateClick();
		c.modalMissingMacGuffinDef.buttonUnlock.button.SimulateClick();
		Assert.False(c.modalMissingMacGuffinDef.modalData.IsOpen);
		// The missing-MacGuffin modal closes, and the store opens on its hard currency tab.
		Assert.True(TeamSetupScene.Instance.StoreModal.IsOpen);
		Assert.Equal("HardCurrency", TeamSetupScene.Instance.StoreModal.openingParam);

		// The refused attempts leave unlocks, MacGuffins, gems and the gear flag all untouched.
		Assert.DoesNotContain(TankMainHand1, MainEngine.PlayerProgress.UnlockedEquipment);
		Assert.DoesNotContain(TankMainHand2, MainEngine.PlayerProgress.UnlockedEquipment);
		Assert.Equal(1, MainEngine.PlayerProgress.MacGuffins[200]);
		Assert.Equal(5, MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Premium));
		Assert.False(MainEngine.PlayerProgress.CompletionState.didUnlockGear);
	}

	[Fact]
	public void RemoveAllPutsEveryClassBackInBasicGear()
	{
		SystemTeamSetupController c = Open(p =>
		{
			TutorialDone(p);
			p.CompletionState.didUnlockGear = true;
			p.UnlockedEquipment.Add(TankHead1);
			p.UnlockedEquipment.Add(2020);
			p.TankState.activeEquipment[(int)EquipmentSlot.Head] = MainEngine.Equipments.GetEquipement(TankHead1);
			p.RangeState.activeEquipment[(int)EquipmentSlot.MainHand] = MainEngine.Equipments.GetEquipement(2020);
		});
		// Remove all is offered while upgraded gear is equipped; otherwise the disabled twin
		// shows.
		Assert.True(c.buttonRemoveAll.gameObject.activeSelf && !c.buttonRemoveAllDisabled.gameObject.activeSelf);
		// 230 is 120 for basic gear plus the increases of the two equipped items. The tank head
		// adds 30, as in the equip test, so range item 2020 adds the other 80.
		Assert.Equal("230", c.expeditionCostButtonText.text);

		// One press resets both heroes, not only the one shown.
		c.buttonRemoveAll.SimulateClick();

		Assert.Equal(1003, MainEngine.PlayerProgress.TankState.activeEquipment[(int)EquipmentSlot.Head].uid);
		Assert.Equal(2000, MainEngine.PlayerProgress.RangeState.activeEquipment[(int)EquipmentSlot.MainHand].uid);
		// Both heroes are back at the basic cost of 40.
		Assert.Equal("40", c.tankCost.text);
		Assert.Equal("40", c.rangeCost.text);
		Assert.Equal("120", c.expeditionCostButtonText.text);
		Assert.Equal("icon_tank_head_0", c.headSlotIcon.CurrentSprite.name);
		Assert.True(!c.buttonRemoveAll.gameObject.activeSelf && c.buttonRemoveAllDisabled.gameObject.activeSelf);
	}

	[Theory]
	[InlineData(false, "tutorial")]
	[InlineData(true, "main")]
	public void StartingSpendsTheSummedGearCostThenStartsTheRightExpedition(bool tutorialCompleted, string pack)
	{
		SystemTeamSetupController c = Open(p =>
		{
			// The tutorial flag chooses the level pack and the next scene, and MacGuffin 100 makes
			// TankMainHand1 unlockable when the expedition starts.
			p.CompletionState.isTutorialCompleted = tutorialCompleted;
			p.MacGuffins[100] = 1;
			p.UnlockedEquipment.Add(TankHead1);
			p.UnlockedEquipment.Add(3012);
			p.TankState.activeEquipment[(int)EquipmentSlot.Head] = MainEngine.Equipments.GetEquipement(TankHead1);
			p.MagicState.activeEquipment[(int)EquipmentSlot.Body] = MainEngine.Equipments.GetEquipement(3012);
		});
		// 120 for basic gear plus 30 for each of the two upgraded items, so the starting 200
		// standard coins leave 20.
		int cost = 120 + 30 + 30;

		// The start time is kept so the delay can be measured.
		float started = Time.time;
		c.buttonStartExpedition.SimulateClick();
		Assert.Equal(200 - cost, MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard));
		Assert.Equal(cost, MainEngine.PlayerProgress.ExpeditionState.expeditionCost);
		Assert.True(MainEngine.PlayerProgress.CompletionState.isTeamSetupTutoCompleted);
		// Right after the tap the start button's collider is off, and the expedition has not
		// started yet, because it begins only after a delay.
		Assert.False(c.buttonStartExpedition.collider.enabled);
		Assert.False(MainEngine.PlayerProgress.ExpeditionState.HasStartedExpedition);

		// After its 1 s delay (the next scene itself is not built here, so no frame is stepped after the switch).
		TestGame.StepUntil(() => MainEngine.PlayerProgress.ExpeditionState.HasStartedExpedition, 80);
		Assert.True(Time.time - started >= 1f);
		Assert.Equal(pack, MainEngine.PlayerProgress.ExpeditionState.currentLevelPack);
		// A run with the tutorial done goes to game preparation; a tutorial run goes straight to
		// the game scene.
		BaseSceneData next = tutorialCompleted ? (BaseSceneData)MainEngine.GamePreparationSceneData : MainEngine.GameSceneData;
		Assert.NotEqual(LoadingState.Unloaded, next.LoadingState);
		Assert.Equal(LoadingState.Unloaded, MainEngine.TeamSetupSceneData.LoadingState);
		// unlockableOnStart lists TankMainHand1 only in the run with the tutorial done.
		Assert.Equal(tutorialCompleted, MainEngine.PlayerProgress.ExpeditionState.unlockableOnStart.Any(e => e.uid == TankMainHand1));
		// Stop_Main_Menu is posted only in the tutorial run.
		Assert.Equal(!tutorialCompleted, AkSoundEngine.PostedEvents.Any(e => e.Name == "Stop_Main_Menu"));
	}

	[Fact]
	public void StartIsRefusedWithTooFewCoinsAndTheFundsModalLeadsToTheStore()
	{
		SystemTeamSetupController c = Open();
		// This leaves 100 of the 200 coins, below the 120 cost.
		MainEngine.CurrencyManager.SpendCurrency(CurrencyType.Standard, 100);
		NotEnoughFundsModalDefinition modal = c.modalNotEnoughFundsDef;

		c.buttonStartExpedition.SimulateClick();
		Assert.True(modal.modalData.IsOpen);
		Assert.Equal("120", modal.expeditionCost.text);
		// A refused start spends nothing.
		Assert.Equal(100, MainEngine.CurrencyManager.GetCurrencyValue(CurrencyType.Standard));
		modal.buttonBack.SimulateClick();
		Assert.False(modal.modalData.IsOpen);

		// The modal is opened again to take its other way out.
		c.buttonStartExpedition.SimulateClick();
		modal.buttonGetMoreCoins.button.SimulateClick();
		Assert.Equal("SoftCurrency", TeamSetupScene.Instance.StoreModal.openingParam);
		Assert.True(TeamSetupScene.Instance.StoreModal.IsOpen && !modal.modalData.IsOpen);
		// 1.5 s is past the 1 s start delay, so any start caused by the refused taps would show up
		// here.
		PlayerLoop.StepSeconds(1.5f);
		Assert.Equal(LoadingState.Unloaded, MainEngine.GameSceneData.LoadingState);
		Assert.False(MainEngine.PlayerProgress.ExpeditionState.HasStartedExpedition);
		Assert.Contains(FlurryAndroid.LoggedEvents, e => e.Name == AnalyticsEvents.SetupNotEnoughCurrencyMessage);
	}

	[Fact]
	public void TheTutorialLeadsFromSwitchingHeroToUnlockingAndEquipping()
	{
		// This is a fresh install with the tutorial not done, and MacGuffin 100 lets the Unlock
		// step complete.
		SystemTeamSetupController c = Open(p => p.MacGuffins[100] = 1);
		TutorialManagerData tutorial = c.tutorialManager;
		Assert.True(tutorial.IsDisplayingTutorialStep("SwitchChar") && tutorial.messageBox.activeSelf);
		// During SwitchChar the hints point at the two heroes that are not shown.
		Assert.True(c.hintRange.activeSelf && c.hintMagic.activeSelf && !c.hintTank.activeSelf);
		Assert.False(c.scrollList.enabled);
		// At this step, tapping a panel does not equip.
		Tap(Panel(c, 1003).GetComponent<tk2dUIItem>());
		Assert.DoesNotContain(AkSoundEngine.PostedEvents, e => e.Name == "equipSoundEvent");

		// Switching hero moves on to Unlock, which hints back at the tank and enables scrolling.
		c.buttonMagic.SimulateClick();
		Assert.True(tutorial.IsDisplayingTutorialStep("Unlock"));
		Assert.True(c.scrollList.enabled && c.hintTank.activeSelf && !c.hintMagic.activeSelf);

		c.buttonTank.SimulateClick();
		ItemPanelData panel = Panel(c, TankMainHand1);
		Assert.True(panel.GetComponent<UnlockItemData>().hintArrow.activeSelf);
		// The list is scrolled away from the top, toward the panel carrying the hint arrow.
		Assert.True(c.scrollList.Value > 0f);
		panel.GetComponent<UnlockItemData>().unlock.GetComponent<tk2dUIItem>().SimulateClick();
		Assert.True(tutorial.IsDisplayingTutorialStep("Equip"));
		// At the Equip step the arrow moves to the newly unlocked panel.
		Assert.True(panel.hintArrow.activeSelf && !Panel(c, 1003).hintArrow.activeSelf);

		// Equipping it moves on to Visual and hides the arrow.
		Tap(panel.GetComponent<tk2dUIItem>());
		Assert.True(tutorial.IsDisplayingTutorialStep("Visual"));
		Assert.False(panel.hintArrow.activeSelf);
		c.buttonCloseMessageBox.SimulateClick();
		Assert.False(tutorial.messageBox.activeSelf);

		// Nothing in the controller completes Visual (OnVisualItemSelected is never subscribed), so Begin is not
		// reached; starting the expedition ends the team setup tutorial all the same.

		c.buttonStartExpedition.SimulateClick();
		Assert.True(MainEngine.PlayerProgress.CompletionState.isTeamSetupTutoCompleted);
	}

	[Fact]
	public void OtherButtonsOpenModalsShareTheHeroAndGoBack()
	{
		SystemTeamSetupController c = Open(p => TutorialDone(p));
		ModalData store = TeamSetupScene.Instance.StoreModal;
		// A fresh install holds 35 premium and 200 standard currency.
		Assert.Equal("35", c.premiumCurrencyValue.Text);
		Assert.Equal("200", c.standardCurrencyValue.Text);

		c.buttonOptions.SimulateClick();
		Assert.True(TeamSetupScene.Instance.OptionsModal.IsOpen);
		TeamSetupScene.Instance.OptionsModal.CloseModal();
		// Each pair is a button and the store tab it should open. The store is closed after each
		// click so the next click opens it again.
		foreach ((tk2dUIItem button, string tab) in new[] { (c.buttonStore, "Specials"), (c.buttonSoftCurrency.button, "SoftCurrency"), (c.buttonHardCurrency.button, "HardCurrency") })
		{
			button.SimulateClick();
			Assert.True(store.IsOpen);
			Assert.Equal(tab, store.openingParam);
			store.CloseModal();
		}

		// The archer is selected first, so the party image should show only that hero.
		c.buttonRange.SimulateClick();
		c.buttonFacebook.SimulateClick();
		// The share button writes hero.png to the temporary cache, and the file must start with
		// the PNG signature.
		string png = Path.Combine(Application.temporaryCachePath, "hero.png");
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(png).Take(4));
		Assert.True(c.partyImageSettings.heroArcher.renderer.enabled && !c.partyImageSettings.heroKnight.renderer.enabled);
		Assert.Contains(AkSoundEngine.PostedEvents, e => e.Name == "cameraSoundEvent");

		c.buttonBack.SimulateClick();
		// The back button leads to the main menu, and team setup is no longer active.
		TestGame.StepUntil(() => MainEngine.MainMenuSceneData.IsActive);
		Assert.False(MainEngine.TeamSetupSceneData.IsActive);
	}

	[Fact]
	public void CreditsOpenFromTheOptionsAndLeaveTeamSetupLoaded()
	{
		SystemTeamSetupController c = Open(p => TutorialDone(p));
		ModalData options = TeamSetupScene.Instance.OptionsModal;
		c.buttonOptions.SimulateClick();
		// The credits button is on the options modal's own controller and closes the modal.
		Assert.True(options.GetComponent<SystemOptionsModalController>().creditsButton.SimulateClick());
		Assert.False(options.IsOpen);
		TestGame.StepUntil(() => MainEngine.CreditsSceneData.IsActive);
		// Credits opens without unloading team setup, and PreviousActiveScene records it as the
		// scene to come back to.
		Assert.Equal(LoadingState.Loaded, MainEngine.TeamSetupSceneData.LoadingState);
		Assert.Same(MainEngine.TeamSetupSceneData, MainEngine.PreviousActiveScene);
	}

	// ---- builders ----

	// Boots a fresh install with the loading screen and modal scenes (SceneFlowTests), lets the test adjust the
	// progress, and switches to team setup as the game does.
	static SystemTeamSetupController Open(Action<PlayerProgress> setup = null)
	{
		// BootWithScenes gives a fresh install along with the loading screen and modal scenes.
		SceneFlowTests.BootWithScenes();
		// Setup runs before the switch, so the screen is built from the adjusted progress.
		if (setup != null) setup(MainEngine.PlayerProgress);
		// Registering BuildScene under the scene's load name makes the switch build the scene
		// through it.
		Application.RegisterScene(TeamSetupSceneData.LoadSceneName, BuildScene);
		MainEngine.SwitchToScene(MainEngine.TeamSetupSceneData);
		// Waits until team setup is both the current scene and fully loaded.
		TestGame.StepUntil(() => MainEngine.CurrentActiveScene == MainEngine.TeamSetupSceneData && MainEngine.TeamSetupSceneData.LoadingState == LoadingState.Loaded);
		// Two more frames pass before the test acts, so the screen's first updates have run.
		PlayerLoop.Step(2);
		// Clearing here means sound counts in the tests see only events posted after opening.
		AkSoundEngine.PostedEvents.Clear();
		return TeamSetupScene.Instance.GetComponent<SystemTeamSetupController>();
	}

	static void TutorialDone(PlayerProgress p)
	{
		p.CompletionState.isTeamSetupTutoCompleted = true;
	}

	static ItemPanelData Panel(SystemTeamSetupController c, int uid)
	{
		// Searches all three hero lists, inactive objects included. First throws if no panel has
		// the uid.
		return new[] { c.equipmentListContentTank, c.equipmentListContentRange, c.equipmentListContentMagic }
			.SelectMany(list => list.GetComponentsInChildren<ItemPanelData>(true)).First(p => p.equipmentUID == uid);
	}

	// A touch held for the given time, moved up by dragY, then lifted.
	static void Tap(tk2dUIItem item, float seconds = 0.05f, float dragY = 0f)
	{
		// The touch starts at (100, 300), and the move changes only y, so dragY is the whole drag
		// distance.
		item.SimulateDown(new Vector2(100f, 300f));
		PlayerLoop.StepSeconds(seconds);
		item.SimulateMove(new Vector2(100f, 300f + dragY));
		item.SimulateRelease();
	}

	public static void BuildScene()
	{
		// The icon collection holds every equipment icon and the nine MacGuffin icons, so names
		// such as icon_tank_head_1 set by the screen resolve to sprites.
		tk2dSpriteCollectionData icons = tk2dSpriteCollectionData.Create("Icons", MainEngine.Equipments.GetAllEquipment().Select(e => e.iconSpriteName)
			.Concat(new[] { 100, 101, 102, 200, 201, 202, 300, 301, 302 }.Select(id => MainEngine.MacGuffins.GetMacGuffin(id).iconSpriteName)).ToArray());
		GameObject root = new GameObject("TeamSetup");
		root.AddComponent<TeamSetupScene>();
		SystemTeamSetupController c = root.AddComponent<SystemTeamSetupController>();
		GameObject camera = Child(root.transform, "UICamera");
		// The camera is tagged as the UI camera and carries the tk2d camera and UI manager.
		camera.tag = "UI Camera";
		camera.AddComponent<tk2dCamera>();
		camera.AddComponent<tk2dUIManager>();

		// These are the controller's touch settings. OnlyAQuickStillTouchEquips depends on tapTime
		// 0.3 and touchThreshold 20.
		c.touchThreshold = 20f;
		c.tapTime = 0.3f;
		c.doubleTapTime = 0.5f;
		c.holdTime = 1f;
		// The prefabs are set before Fill runs, and Fill leaves fields that are already set alone.
		c.equipmentPanelPrefab = PanelPrefab(false, icons);
		c.lockedEquipmentPanelPrefab = PanelPrefab(true, icons);
		GameObject title = Resources.NewPrefab("ListTitle");
		c.listTitlePrefab = title.AddComponent<ListTitleData>();
		Fill(c.listTitlePrefab, title.transform, icons);

		GameObject tutorial = Child(root.transform, "Tutorial");
		c.tutorialManager = tutorial.AddComponent<TutorialManagerData>();
		c.tutorialManager.messageBox = Child(tutorial.transform, "MessageBox");
		c.tutorialManager.messageLabel = Child(c.tutorialManager.messageBox.transform, "Message").AddComponent<tk2dTextMesh>();
		// The five steps are added in order; the tutorial test walks through the first four.
		foreach (string step in new[] { "SwitchChar", "Unlock", "Equip", "Visual", "Begin" })
		{
			TutorialData data = Child(tutorial.transform, step).AddComponent<TutorialData>();
			data.stepName = step;
			c.tutorialManager.steps.Add(data);
		}

		// Fills every public field still empty. tutorialManager and the prefabs, set above, are
		// kept.
		Fill(c, root.transform, icons);
		// The hero animations exist only once Fill has created them, so their Idle clips are added
		// here.
		foreach (BoneAnimation hero in new[] { c.animationTank, c.animationRange, c.animationMagic, c.partyImageSettings.heroKnight, c.partyImageSettings.heroArcher, c.partyImageSettings.heroWizard })
			hero.AddClip("Idle", 1f, WrapMode.Loop);
		foreach (tk2dSprite icon in new[] { c.headSlotIcon, c.bodySlotIcon, c.mainHandSlotIcon, c.offHandSlotIcon })
			icon.gameObject.AddComponent<SpriteScaleTween>();
		// The shared party image is rendered at 64 by 64.
		c.partyImageSettings.imageService.imageWidth = 64;
		c.partyImageSettings.imageService.imageHeight = 64;
	}

	// An equipment row prefab; the locked one also carries the unlock requirements and buttons.
	static ItemPanelData PanelPrefab(bool locked, tk2dSpriteCollectionData icons)
	{
		GameObject go = Resources.NewPrefab(locked ? "LockedItemPanel" : "ItemPanel");
		go.AddComponent<tk2dUIItem>();
		ItemPanelData panel = go.AddComponent<ItemPanelData>();
		// The panel is filled first, so that lockedContent exists as the parent of the unlock
		// widgets.
		Fill(panel, go.transform, icons);
		if (locked)
		{
			UnlockItemData unlock = go.AddComponent<UnlockItemData>();
			Fill(unlock, panel.lockedContent.transform, icons);
			// Fill made unlock and buyUnlock plain GameObjects; adding a tk2dUIItem gives the
			// tests something to click.
			unlock.unlock.AddComponent<tk2dUIItem>();
			unlock.buyUnlock.AddComponent<tk2dUIItem>();
			// SystemUnlockItem goes only on the locked prefab.
			go.AddComponent<SystemUnlockItem>();
		}
		return panel;
	}

	// Gives each unset public field a widget of its type on a child object (arrays get two), serializable groups
	// (modal definitions...) their own widgets, and sound event names their field name.
	static void Fill(object target, Transform parent, tk2dSpriteCollectionData icons)
	{
		// Only public instance fields are filled.
		foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type t = f.FieldType;
			object value = f.GetValue(target);
			if (t == typeof(string))
			{
				// An empty string gets the field's own name. Sound event fields therefore post
				// names such as equipSoundEvent, which the tests match against.
				if (string.IsNullOrEmpty((string)value)) f.SetValue(target, f.Name);
			}
			else if (t.IsArray && (t.GetElementType() == typeof(GameObject) || typeof(Component).IsAssignableFrom(t.GetElementType())))
			{
				// Arrays that already have elements are kept.
				if (value != null && ((Array)value).Length > 0) continue;
				Array array = Array.CreateInstance(t.GetElementType(), 2);
				// Two widgets are made, named after the field plus an index, such as
				// macGuffinCount0 and macGuffinCount1.
				for (int i = 0; i < array.Length; i++) array.SetValue(Widget(t.GetElementType(), f.Name + i, parent, icons), i);
				f.SetValue(target, array);
			}
			else if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				// The cast check also replaces Unity objects that are destroyed but not yet null.
				if (value == null || !(UnityEngine.Object)value) f.SetValue(target, Widget(t, f.Name, parent, icons));
			}
			else if (t.IsClass && Attribute.IsDefined(t, typeof(SerializableAttribute)) && value == null && t.GetConstructor(Type.EmptyTypes) != null)
			{
				object group = Activator.CreateInstance(t);
				Fill(group, Child(parent, f.Name).transform, icons);
				f.SetValue(target, group);
			}
		}
	}

	static object Widget(Type t, string name, Transform parent, tk2dSpriteCollectionData icons)
	{
		GameObject go = Child(parent, name);
		// A GameObject field gets the child itself.
		if (t == typeof(GameObject)) return go;
		// A UIButtonHelper needs its button and label set as well.
		if (t == typeof(UIButtonHelper))
		{
			UIButtonHelper helper = go.AddComponent<UIButtonHelper>();
			helper.button = go.AddComponent<tk2dUIItem>();
			helper.label = go.AddComponent<tk2dTextMesh>();
			return helper;
		}
		if (t == typeof(tk2dUIItem))
			go.AddComponent<BoxCollider>();
		if (t == typeof(tk2dSprite) || t == typeof(MacGuffinDescriptionData))
			go.AddComponent<tk2dSprite>().Collection = icons;
		// A component already added above is reused when it matches the type, so a tk2dSprite
		// field does not get a second sprite.
		return go.GetComponent(t) ?? go.AddComponent(t);
	}

	static GameObject Child(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}
}
