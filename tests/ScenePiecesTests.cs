using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Help, credits, cheats and the remaining scene pieces (issue 14). The scenes come from SceneFlowTests' builders.
public class ScenePiecesTests
{
	// A GameObject built inactive, so that fields set before Activate are in place for Awake/OnEnable, as the
	// scene's saved values are.
	static GameObject Inactive(string name, GameObject parent = null)
	{
		GameObject go = parent != null ? SceneFlowTests.Child(parent, name) : new GameObject(name);
		go.SetActive(false);
		return go;
	}

	static tk2dUIItem Button(GameObject parent, string name)
	{
		return SceneFlowTests.Child(parent, name).AddComponent<tk2dUIItem>();
	}

	static tk2dTextMesh Label(GameObject parent, string name)
	{
		return SceneFlowTests.Child(parent, name).AddComponent<tk2dTextMesh>();
	}

	// The cheats modal as a scene holds it: its buttons and labels under the modal.
	static SystemCheatsModalController BuildCheatsModal(GameObject scene)
	{
		GameObject root = SceneFlowTests.Child(scene, "Cheats");
		root.AddComponent<ModalData>();
		SystemCheatsModalController c = root.AddComponent<SystemCheatsModalController>();
		foreach (System.Reflection.FieldInfo field in typeof(SystemCheatsModalController).GetFields())
		{
			if (field.FieldType == typeof(tk2dUIItem)) field.SetValue(c, Button(root, field.Name));
			if (field.FieldType == typeof(tk2dTextMesh)) field.SetValue(c, Label(root, field.Name));
		}
		return c;
	}

	// Width, height and the first pixel (RGBA) of a PNG written by the engine stand-in (8-bit RGBA, no filter).
	static int[] ReadPng(byte[] png)
	{
		Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, png.Take(8));
		int width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
		int height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
		int idatLength = png[33] << 24 | png[34] << 16 | png[35] << 8 | png[36];
		MemoryStream pixels = new MemoryStream();
		using (ZLibStream z = new ZLibStream(new MemoryStream(png, 41, idatLength), CompressionMode.Decompress)) z.CopyTo(pixels);
		byte[] raw = pixels.ToArray();
		return new[] { width, height, raw[1], raw[2], raw[3], raw[4] };
	}

	// ---- jobs ----

	[Fact]
	public void HelpScreenOpensFromTheGameAndGoesBack()
	{
		SceneFlowTests.BootWithScenes();
		MainMenuSceneData game = MainEngine.MainMenuSceneData;
		HelpSceneData help = MainEngine.HelpSceneData;

		// The first visit loads the help scene behind the loading screen; the scene left stays loaded, hidden.
		SceneFlowTests.ShowScene<HelpScene>(help);
		Assert.Same(help.HelpScene, HelpScene.Instance);
		Assert.False(game.IsActive);
		Assert.False(game.Scene.gameObject.activeSelf);

		// Back at once, without the loading screen; help stays loaded for the next visit, which is immediate too.
		MainEngine.SwitchToPreviousScene();
		Assert.True(game.IsActive);
		Assert.False(MainEngine.LoadingScene.gameObject.activeSelf);
		Assert.False(help.HelpScene.gameObject.activeSelf);
		MainEngine.SwitchToScene(help);
		Assert.True(help.IsActive);
	}

	[Fact]
	public void CreditsScrollWrapPauseWhileDraggedAndGoBack()
	{
		SceneFlowTests.BootWithScenes();
		CreditsSceneData creditsData = MainEngine.CreditsSceneData;
		CreditsScene scene = SceneFlowTests.ShowScene<CreditsScene>(creditsData);
		SystemCreditsController controller = scene.GetComponentInChildren<SystemCreditsController>();
		Transform credits = controller.credits.transform;

		// Up at 200 a second.
		credits.position = new Vector3(0f, 100f, 0f);
		PlayerLoop.Step(30);
		Assert.Equal(200f, credits.position.y, 2);

		// Past the end (2000) the credits wrap round and the scroll area goes back to the start.
		controller.scrollArea.Value = 0.5f;
		credits.position = new Vector3(0f, 1990f, 0f);
		PlayerLoop.Step(6);
		Assert.InRange(credits.position.y, 10f, 20f);
		Assert.Equal(0f, controller.scrollArea.Value);

		// While dragged, the scroll area moves the credits and the back key is not read.
		controller.scrollArea.SimulateDragStart();
		controller.scrollArea.SimulateDrag(300f);
		Assert.Equal(300f, credits.position.y, 2);
		Input.PressKey(KeyCode.Escape);
		PlayerLoop.Step(30);
		Assert.Equal(300f, credits.position.y, 2);
		Assert.True(creditsData.IsActive);

		// Released, it scrolls on from there; its back button goes back, unloading the credits.
		controller.scrollArea.SimulateDragEnd();
		PlayerLoop.Step(30);
		Assert.Equal(400f, credits.position.y, 2);
		Assert.True(scene.transform.Find("Back").GetComponent<tk2dUIItem>().SimulateClick());
		Assert.True(MainEngine.MainMenuSceneData.IsActive);
		Assert.Equal(LoadingState.Unloaded, creditsData.LoadingState);
		Assert.Equal(1, SceneFlowTests.Posted("Play_Back"));
	}

	[Fact]
	public void CheatsModalHandlersChangeProgressAndLabels()
	{
		SceneFlowTests.BootWithScenes();
		SystemCheatsModalController cheats = BuildCheatsModal(MainEngine.MainMenuSceneData.Scene.gameObject);
		PlayerLoop.Step();
		ModalData modal = cheats.GetComponent<ModalData>();
		modal.OpenModal(string.Empty);
		Assert.False(MainEngine.IsDevModeEnabled);
		CurrencyManager wallet = MainEngine.CurrencyManager;
		PlayerProgress progress = MainEngine.PlayerProgress;
		int coins = wallet.GetCurrencyValue(CurrencyType.Standard), gems = wallet.GetCurrencyValue(CurrencyType.Premium);
		Assert.Equal(coins.ToString(), cheats.labelCoins.DisplayedText);

		// Currencies, with the achievement progress of what is added.
		cheats.buttonAddCoins.SimulateClick();
		cheats.buttonAddGems.SimulateClick();
		Assert.Equal(coins + 1000, wallet.GetCurrencyValue(CurrencyType.Standard));
		Assert.Equal((gems + 50).ToString(), cheats.labelGems.DisplayedText);
		Assert.Contains(Social.ReportedProgress, p => p.Id == AchievementHelper.CollectGems.Id);
		cheats.buttonRemoveCoins.SimulateClick();
		cheats.buttonRemoveGems.SimulateClick();
		Assert.Equal(coins.ToString(), cheats.labelCoins.DisplayedText);
		Assert.Equal(gems, wallet.GetCurrencyValue(CurrencyType.Premium));

		// MacGuffins one kind or all.
		cheats.buttonMacGuffin201.SimulateClick();
		cheats.buttonMacGuffinAll.SimulateClick();
		Assert.Equal(2, progress.MacGuffins[201]);
		Assert.Equal(1, progress.MacGuffins[302]);
		Assert.Equal("2", cheats.labelMacGuffin201.DisplayedText);

		// Gear by class, then all.
		cheats.buttonGearWizard.SimulateClick();
		Assert.All(MainEngine.Equipments.GetAllEquipmentForClass(HeroClass.Magic), e => Assert.Contains(e.uid, progress.UnlockedEquipment));
		Assert.Contains(MainEngine.Equipments.GetAllEquipmentForClass(HeroClass.Tank), e => !progress.UnlockedEquipment.Contains(e.uid));
		cheats.buttonGearAll.SimulateClick();
		Assert.Equal(MainEngine.Equipments.GetAllEquipment().Count(), progress.UnlockedEquipment.Count);

		// Consumables and health, with no level running; skipping a level needs one.
		progress.InventoryState.bombCount = 0;
		progress.InventoryState.healingPotionCount = 0;
		cheats.buttonRefill.SimulateClick();
		Assert.Equal(MainEngine.ConsumableSettings.BombSettings.Capacity, progress.InventoryState.bombCount);
		Assert.Equal(MainEngine.ConsumableSettings.HealingPotionSettings.Capacity, progress.InventoryState.healingPotionCount);
		cheats.buttonKillAll.SimulateClick();
		Assert.All(progress.CharacterSaveStates, s => Assert.Equal(0, s.currentHealth));
		Assert.True(modal.IsOpen);
		cheats.buttonHealAll.SimulateClick();
		Assert.All(progress.CharacterSaveStates, s => Assert.Equal(s.maxHealth, s.currentHealth));
		cheats.buttonSkipLevel.SimulateClick();
		Assert.True(MainEngine.MainMenuSceneData.IsActive);

		// Clearing the save, then the back key closes the modal.
		cheats.buttonClearSave.SimulateClick();
		Assert.Empty(progress.MacGuffins);
		Input.PressKey(KeyCode.Escape);
		PlayerLoop.Step();
		Assert.False(modal.IsOpen);
	}

	[Fact]
	public void ImagesRenderToPngBytesAndScreenShotsAreWrittenOnTheKey()
	{
		TestGame.Boot();
		ServiceImageCreation service = new GameObject("PartyImage").AddComponent<ServiceImageCreation>();
		Camera camera = service.GetComponent<Camera>();
		camera.backgroundColor = Color.red;
		service.imageWidth = 8;
		service.imageHeight = 4;
		Assert.False(camera.enabled);
		Assert.Equal(new[] { 8, 4, 255, 0, 0, 255 }, ReadPng(service.CreateImage()));
		Assert.Equal(2f, camera.orthographicSize);
		Assert.Null(camera.targetTexture);
		service.imageWidth = 0;
		Assert.Null(service.CreateImage());

		GameObject generatorObject = Inactive("ScreenShots");
		SystemImageGenerator generator = generatorObject.AddComponent<SystemImageGenerator>();
		generator.renderCamera = new GameObject("ShotCamera").AddComponent<Camera>();
		generator.width = 16;
		generator.height = 8;
		generatorObject.SetActive(true);
		PlayerLoop.Step();
		Assert.Empty(Directory.GetFiles(TestGame.DataFolder, "screen_*.png"));
		Input.PressKey(KeyCode.K);
		PlayerLoop.Step(2);
		string shot = Assert.Single(Directory.GetFiles(TestGame.DataFolder, "screen_*.png"));
		Assert.Matches(new Regex(@"screen_16x8_\d{4}-\d{2}-\d{2}_\d{2}-\d{2}-\d{2}\.png$"), shot);
		Assert.Equal(16, ReadPng(File.ReadAllBytes(shot))[0]);
		Assert.Equal(4f, generator.renderCamera.orthographicSize);
	}

	// ---- small pieces ----

	[Fact]
	public void TextPiecesShowVersionsAndLocalizeTheirTexts()
	{
		TestGame.Boot();
		GameObject go = new GameObject("Version");
		tk2dTextMesh version = go.AddComponent<VersionStringData>().GetComponent<tk2dTextMesh>();
		GameObject notice = Inactive("Notification");
		NotificationConfigurationData notification = notice.AddComponent<NotificationConfigurationData>();
		notification.textToLocalise = new[] { Label(notice, "Title"), Label(notice, "Body") };
		notification.textToLocalise[0].text = "knight_name";
		notification.textToLocalise[1].text = "expedition";
		notice.SetActive(true);
		PlayerLoop.Step();

		Assert.Equal("1.0-1", version.DisplayedText);
		Assert.Equal("Knight", notification.textToLocalise[0].DisplayedText);
		Assert.Equal("Expedition", notification.textToLocalise[1].DisplayedText);
	}

	[Fact]
	public void MusicFollowsItsSceneAndTheAudioManagerPostsTheLevelCuesOfItsEnvironment()
	{
		SceneFlowTests.BootWithScenes();
		SceneFlowTests.ShowScene<HelpScene>(MainEngine.HelpSceneData);
		Assert.Equal(1, SceneFlowTests.Posted("Play_Help"));
		MainEngine.SwitchToPreviousScene();
		Assert.Equal(1, SceneFlowTests.Posted("Stop_Help"));
		MainEngine.SwitchToScene(MainEngine.HelpSceneData);
		Assert.Equal(2, SceneFlowTests.Posted("Play_Help"));

		// A level root (its own start, which loads the level, is the level tests' part) with its state and audio.
		GameObject level = Inactive("Level");
		level.AddComponent<GameScene>().enabled = false;
		LevelStateData state = SceneFlowTests.Child(level, "State").AddComponent<LevelStateData>();
		SystemAudioManager audio = SceneFlowTests.Child(level, "Audio").AddComponent<SystemAudioManager>();
		audio.currentEnvironment = Environment.Temple;
		level.SetActive(true);
		PlayerLoop.Step();
		int before = AkSoundEngine.PostedEvents.Count;
		state.LevelState = LevelState.Exploring;
		state.LevelState = LevelState.Escaping;
		state.LevelState = LevelState.ExpeditionOver;
		state.LevelState = LevelState.LevelCompleted;
		Assert.Equal(new[] { "Start_Eploration_TEM", "Start_Stinger_Idol_TEM", "Start_Victory_TEM" },
			AkSoundEngine.PostedEvents.Skip(before).Select(e => e.Name));
		Assert.All(AkSoundEngine.PostedEvents.Skip(before), e => Assert.Same(audio.gameObject, e.Target));
	}

	[Fact]
	public void ReticleShowsForItsTimePulsingAndHides()
	{
		TestGame.Boot();
		GameObject go = new GameObject("Reticle");
		go.AddComponent<SystemReticleSelector>();
		SelectorData selector = go.GetComponent<SelectorData>();
		tk2dSprite sprite = go.GetComponent<tk2dSprite>();
		int changes = 0;
		selector.OnVisibilityChanged += data => changes++;
		PlayerLoop.Step();
		Assert.False(go.renderer.enabled);

		// A shorter ShowFor does not cut the time short; the reticle pulses from 1 to 1.25 in 0.4 s.
		selector.ShowFor(1f);
		selector.ShowFor(0.25f);
		PlayerLoop.Step(12);
		Assert.True(go.renderer.enabled);
		Assert.Equal(1.125f, sprite.scale.x, 3);
		PlayerLoop.StepSeconds(0.5f);
		Assert.True(go.renderer.enabled);
		Assert.Equal(1, changes);

		selector.Hide();
		PlayerLoop.Step();
		Assert.False(go.renderer.enabled);
		Assert.Equal(2, changes);

		// Once its time is up it hides by itself.
		selector.ShowFor(0.1f);
		PlayerLoop.Step(3);
		Assert.True(go.renderer.enabled);
		PlayerLoop.StepSeconds(0.2f);
		Assert.False(go.renderer.enabled);
	}

	[Fact]
	public void BounceAndRotateRunInRealTimeAndTheSpritePulseInGameTime()
	{
		TestGame.Boot();
		GameObject bounceObject = Inactive("Bounce");
		SystemBounce bounce = bounceObject.AddComponent<SystemBounce>();
		bounce.autoStart = true;
		bounce.loopBounceScale = 1.5f;
		bounce.loopDuration = 0.5f;
		GameObject rotateObject = Inactive("Rotate");
		SystemRotate rotate = rotateObject.AddComponent<SystemRotate>();
		rotate.autoStart = true;
		rotate.endAngle = 90f;
		rotate.loopDuration = 1f;
		tk2dSprite sprite = new GameObject("Pulse").AddComponent<SystemBounceSprite>().GetComponent<tk2dSprite>();

		// With the game paused (as a pausing modal does), the bounce and the rotation go on, the pulse stops.
		Time.timeScale = 0f;
		bounceObject.SetActive(true);
		rotateObject.SetActive(true);
		PlayerLoop.Step(15);
		Assert.Equal(1.5f, bounceObject.transform.localScale.x, 2);
		Assert.Equal(22.5f, rotateObject.transform.localEulerAngles.z, 1);
		Assert.Equal(1f, sprite.scale.x);

		// The bounce comes back to its scale and stops (no loop); the pulse grows towards 1.25 in 0.4 s.
		Time.timeScale = 1f;
		PlayerLoop.Step(18);
		Assert.Equal(1f, bounceObject.transform.localScale.x, 2);
		Assert.Equal(49.5f, rotateObject.transform.localEulerAngles.z, 1);
		Assert.Equal(1.1875f, sprite.scale.x, 2);
		PlayerLoop.Step(30);
		Assert.Equal(1f, bounceObject.transform.localScale.x, 2);
	}

	[Fact]
	public void PanelsTitleBarsAndBackgroundsFollowTheScreenAndTheirPanel()
	{
		TestGame.Boot();
		GameObject scene = MainEngine.MainMenuSceneData.Scene.gameObject;
		GameObject uiCamera = SceneFlowTests.Child(scene, "UICamera");
		uiCamera.tag = "UI Camera";
		uiCamera.AddComponent<tk2dCamera>();

		// A panel half the screen wide (960 x 640), its title bar 20 narrower, a background scaled to the screen.
		GameObject panel = SceneFlowTests.Child(scene, "Panel");
		tk2dSlicedSprite panelSprite = panel.AddComponent<tk2dSlicedSprite>();
		panelSprite.dimensions = new Vector2(100f, 50.4f);
		UIPanelData panelData = panel.AddComponent<UIPanelData>();
		panelData.enableRelativeWidth = true;
		panelData.relativeWidth = 0.5f;
		panel.AddComponent<SystemUIPanel>();
		GameObject title = SceneFlowTests.Child(panel, "Title");
		tk2dTiledSprite titleSprite = title.AddComponent<tk2dTiledSprite>();
		SystemAdjustTitleBarWidth adjust = title.AddComponent<SystemAdjustTitleBarWidth>();
		adjust.parentPanelSprite = panelSprite;
		adjust.widthPadding = 20f;
		GameObject background = SceneFlowTests.Child(scene, "Background");
		tk2dTiledSprite backgroundSprite = background.AddComponent<tk2dTiledSprite>();
		backgroundSprite.dimensions = new Vector2(240f, 160f);
		SystemScaleToScreen scale = background.AddComponent<SystemScaleToScreen>();
		scale.scaleX = true;
		scale.scaleY = true;
		PlayerLoop.Step(2);
		Assert.Equal(new Vector2(480f, 50f), panelSprite.dimensions);
		Assert.Equal(460f, titleSprite.dimensions.x);
		Assert.Equal(new Vector3(4f, 4f, 1f), backgroundSprite.scale);

		// A sprite stretched across the panel's width less 40, keeping its own height.
		tk2dSpriteCollectionData collection = tk2dSpriteCollectionData.Create("UI");
		collection.AddSprite("bar", new Vector2(8f, 6f));
		GameObject bar = Inactive("Bar", panel);
		tk2dSprite barSprite = bar.AddComponent<tk2dSprite>();
		barSprite.SetSprite(collection, "bar");
		StrechToPanelData stretch = bar.AddComponent<StrechToPanelData>();
		stretch.panel = panelData;
		stretch.stretchX = true;
		stretch.deltaX = 40f;
		bar.SetActive(true);
		PlayerLoop.Step();
		Assert.Equal(new Vector3(440f, 6f, 0f), barSprite.GetBounds().size);
	}
}
