/*
 * Central singleton that owns the game configuration, player progress, currency, store, audio
 * toggles and every scene data object, and routes scene switches. The first read of Instance
 * builds the engine and runs Init, which spawns the Engine prefab and starts InitOverTime on its
 * component. That coroutine connects to PlayerIO, may fetch configuration online, loads
 * configuration and progress, and only then marks the engine Initialized. Most static accessors go
 * through Instance and so create the engine on first use; EngineState, IsInitializing,
 * IsInitialized and CheckForOnlineUpdates do not. Scene switches keep track of the active and
 * previous scene data and use the loading scene to show loading.
 */
using UnityEngine;
using System.Collections;
using System;

using System.Reflection;

using PlayerIOClient;

using System.Collections.Generic;

[System.Serializable]
public class MainEngine
{
	#region Protected State
	/// <summary>
	/// Static, so a scene can set it before the engine exists. InitOverTime reads it to decide
	/// whether to run the online update and the extra 2 second wait.
	/// </summary>
	protected static bool checkForOnlineUpdates = false;
	
	protected VersionNumber appVersion;
	
	protected bool devModeEnabled = false;
	
	protected MainEngineState engineState;
	
	protected MainEngineComponent engineComponent;	
	
	protected PlayerIOServiceState playerIOServiceState;
	
	protected PlayerIOClient.Client playerIOClient;
	
	protected MainMenuSceneData mainMenuSceneData;
	
	protected GameSceneData gameSceneData;
	
	protected TeamSetupSceneData teamSetupSceneData;
	
	protected GamePreparationSceneData gamePreparationSceneData;
	
	protected HelpSceneData helpSceneData;
	
	protected CreditsSceneData creditsSceneData;
	
	/// <summary>
	/// UnloadScenesExcept and DeactivateScenesExcept walk this list. The loading scene data is left
	/// out, so those calls never touch it.
	/// </summary>
	protected List<BaseSceneData> allScenes;
	
	protected LoadingSceneData loadingSceneData;
	
	protected LoadingScene loadingScene;
	
	protected BaseSceneData activeScene;
	
	protected BaseSceneData previousScene;
	
	protected ModalLoader lastLoadedModal;
	
	/// <summary>
	/// FindParentScene returns this scene for objects under the root of the last loaded modal.
	/// </summary>
	protected BaseScene nextModalParent;
	
	protected GameConfiguration configuration;
	
	protected PlayerProgress playerProgress;
	
	protected CurrencyManager currencyManager;
	
	protected LocalizationManager localizationManager;

	/// <summary>
	/// StartMusic sets it and StopMusic clears it, so a second StartMusic posts no duplicate music
	/// event.
	/// </summary>
	protected bool isMusicPlaying;
	
	protected bool musicEnabled = true;
	
	protected bool soundsEnabled = true;
	
	protected bool everyplayEnabled = true;
	
	protected StoreHelper storeHelper;
	
	#endregion
	
	/// <summary>
	/// Protected, so the engine is built only through Instance. The prefab, the sound events and
	/// the coroutine are left to Init.
	/// </summary>
	protected MainEngine()
	{
		engineState = MainEngineState.Uninitialized;
		engineComponent = null;
		loadingScene = null;
		activeScene = null;
		previousScene = null;
		lastLoadedModal = null;
		nextModalParent = null;
		
		appVersion = new VersionNumber();
		
		playerIOServiceState = PlayerIOServiceState.Unavailable;
		playerIOClient = null;
		
		musicEnabled = true;
		soundsEnabled = true;
		everyplayEnabled = true;
		
		// Stored as 1 or 0 by SetMusicEnabled, SetSoundEnabled and SetEveryplayEnabled, and any
		// nonzero value reads as enabled. With no key the option stays on. Init posts the mute events.
		if(PlayerPrefs.HasKey( "music" ))
		{
			musicEnabled = PlayerPrefs.GetInt( "music" ) != 0;
		}
		if(PlayerPrefs.HasKey( "sfx" ))
		{
			soundsEnabled = PlayerPrefs.GetInt( "sfx" ) != 0;
		}
		if(PlayerPrefs.HasKey( "everyplay" ))
		{
			everyplayEnabled = PlayerPrefs.GetInt( "everyplay" ) != 0;
		}
		
		// Each scene data object is handed this engine directly, because the static field is not
		// yet assigned while the constructor runs.
		mainMenuSceneData = new MainMenuSceneData( this );
		gameSceneData = new GameSceneData( this );
		teamSetupSceneData = new TeamSetupSceneData( this );
		gamePreparationSceneData = new GamePreparationSceneData( this );
		helpSceneData = new HelpSceneData( this );
		creditsSceneData = new CreditsSceneData( this );
		loadingSceneData = new LoadingSceneData( this );
		
		allScenes = new List<BaseSceneData>();
		allScenes.Add( mainMenuSceneData );
		allScenes.Add( gameSceneData );
		allScenes.Add( teamSetupSceneData );
		allScenes.Add( gamePreparationSceneData );
		allScenes.Add( helpSceneData );
		allScenes.Add( creditsSceneData );
		
		configuration = new GameConfiguration();
		playerProgress = new PlayerProgress();
		currencyManager = new CurrencyManager();
		localizationManager = LocalizationManager.Instance;
		storeHelper = new StoreHelper();
	}
	
	#region Public Static State
	protected static MainEngine mainEngine = null;
	
	public static bool IsInitializing
	{
		get{ return EngineState == MainEngineState.Initializing; }
	}
	
	public static bool IsInitialized
	{
		get{ return EngineState == MainEngineState.Initialized; }
	}
	
	public static bool CheckForOnlineUpdates
	{
		get{ return checkForOnlineUpdates; }
		set{ checkForOnlineUpdates = value; }
	}
	
	public static MainEngine Instance
	{
		get 
		{ 
			if(mainEngine != null)
			{
				return mainEngine;
			}
			
			// The field is assigned before Init runs. Accessors used inside Init, such as Services
			// through CanRecordVideo, therefore get this same object instead of building another
			// engine.
			mainEngine = new MainEngine();
			mainEngine.Init();
			
			return mainEngine;
		}
	}

	public static MainEngineState EngineState
	{
		// Reads the field directly instead of going through Instance, so checking the state never
		// creates the engine. It stays Uninitialized until the first read of Instance.
		get { return mainEngine == null ? MainEngineState.Uninitialized : mainEngine.engineState; }
	}
	
	public static VersionNumber AppVersion
	{
		get { return Instance.appVersion; }
	}
	
	public static bool IsDevModeEnabled
	{
		get { return Instance.devModeEnabled; }
	}
	
	public static PlayerIOClient.Client PlayerIOClient
	{
		get { return Instance.playerIOClient; }
	}
	
	public static PlayerIOServiceState PlayerIOServiceState
	{
		get { return Instance.playerIOServiceState; }
	}
	
	public static ModalLoader LastLoadedModal
	{
		get { return Instance.lastLoadedModal; }
		set{ Instance.lastLoadedModal = value; }
	}
	
	public static BaseScene NextModalParent
	{
		get { return Instance.nextModalParent; }
		set{ Instance.nextModalParent = value; }
	}
	
	public static GameConfiguration Configuration
	{
		get { return Instance.configuration; }	
	}
	
	/// <summary>
	/// This accessor and the ones after it read through Configuration, so each one also builds the
	/// engine on first use.
	/// </summary>
	public static EquipmentStore Equipments
	{
		get { return Configuration.Equipments; }
	}
	
	public static MacGuffinStore MacGuffins
	{
		get { return Configuration.MacGuffins; }
	}
	
	public static MonsterStore Monsters
	{
		get { return Configuration.Monsters; }
	}
	
	public static LevelStore Levels
	{
		get { return Configuration.Levels; }
	}
	
	public static ConsumableSettings ConsumableSettings
	{
		get { return Configuration.ConsumableSettings; }
	}
	
	public static Prices Prices
	{
		get { return Configuration.Prices; }
	}
	
	public static Services Services
	{
		get { return Configuration.Services; }
	}
	
	public static CombatRules CombatRules
	{
		get { return Configuration.CombatRules; }
	}
	
	public static DropStore Drops
	{
		get { return Configuration.Drops; }
	}
	
	public static PlayerProgress PlayerProgress
	{
		get { return Instance.playerProgress; }
	}
	
	public static GameSceneData GameSceneData
	{
		get{ return Instance.gameSceneData; }
	}
	
	public static MainMenuSceneData MainMenuSceneData
	{
		get{ return Instance.mainMenuSceneData; }
	}
	
	public static LoadingSceneData LoadingSceneData
	{
		get{ return Instance.loadingSceneData; }
	}
	
	public static TeamSetupSceneData TeamSetupSceneData
	{
		get{ return Instance.teamSetupSceneData; }
	}
	
	public static GamePreparationSceneData GamePreparationSceneData
	{
		get{ return Instance.gamePreparationSceneData; }
	}
	
	public static HelpSceneData HelpSceneData
	{
		get{ return Instance.helpSceneData; }
	}
	
	public static CreditsSceneData CreditsSceneData
	{
		get{ return Instance.creditsSceneData; }
	}
	
	public static LoadingScene LoadingScene
	{
		get { return Instance.loadingScene; }
	}

	/// <summary>
	/// When the root is the transform of the last loaded modal, the scene stored in NextModalParent
	/// is returned. Otherwise the result is the BaseScene on the root, or null if the root has
	/// none. IsInitialized is checked first, so a call made before startup never creates the
	/// engine.
	/// </summary>
	public static BaseScene FindParentScene( Transform transform )
	{
		Transform uiRootTransform = transform.root;
		
		if( IsInitialized && Instance.lastLoadedModal != null && Instance.lastLoadedModal.transform == uiRootTransform )
		{
			return Instance.nextModalParent;
		}
		else
		{
			return uiRootTransform.GetComponent<BaseScene>();
		}
	}
	
	public static MainEngineComponent EngineComponent
	{
		get { return Instance.engineComponent; }
	}
	
	public static CurrencyManager CurrencyManager
	{
		get { return Instance.currencyManager; }
	}
	
	public static StoreHelper StoreHelper
	{
		get { return Instance.storeHelper; }
	}
	
	public static BaseSceneData CurrentActiveScene
	{
		get { return Instance.activeScene; }
	}
	
	public static BaseSceneData PreviousActiveScene
	{
		get { return Instance.previousScene; }
	}
	#endregion
	
	/// <summary>
	/// Just to provide a way to instantiate the prefab with monodevelop. Instantiate is not available outside
	/// unity for some reasons.!
	/// </summary>
	public void Touch()
	{
		
	}
	
	#region Ads helpers
	/// <summary>
	/// Dev mode always shows ads. Otherwise a SkipAds purchase hides them, and ads start once
	/// expeditionCounter reaches ExpeditionsBeforeAds. For example, with a threshold of 3, counters
	/// 0 to 2 give false and 3 gives true.
	/// </summary>
	public static bool ShouldDisplayAds
	{
		get
		{
			if(IsDevModeEnabled)
				return true;
			
			if(CurrencyManager.SkipAds)
				return false;
			
			if(PlayerProgress.CompletionState.expeditionCounter < Services.ExpeditionsBeforeAds)
				return false;
			
			return true;
		}
	}
	#endregion
	
	#region PlayerIO
	
	/// <summary>
	/// Both callbacks move the state off Connecting, which ends the wait loop in InitOverTime. Only
	/// a successful connection stores the client.
	/// </summary>
	protected void OnPlayerIOConnected(PlayerIOClient.Client client)
	{
		playerIOClient = client;
		playerIOServiceState = PlayerIOServiceState.Connected;
	}
	
	protected void OnPlayerIOConnectionError(PlayerIOError error)
	{
		Debug.Log("Cannot connect to PlayerIO '"+error.ErrorCode+"'");
		playerIOServiceState = PlayerIOServiceState.Unavailable;
	}
	#endregion
		
	protected void InitSocial()
	{
		SocialGamingHelper.Init();
		
		SocialGamingHelper.Authenticate();
	}
	
	/// <summary>
	/// Started from Init on the engine component. Yielding before anything else pushes all of this
	/// work to a later frame, after Instance has already returned.
	/// </summary>
	protected IEnumerator InitOverTime()
	{
		yield return null;
		
		configuration.UpdateFromUnityResources();

		global::PlayerIOClient.PlayerIO.UnityInit( engineComponent );
		playerIOServiceState = PlayerIOServiceState.Connecting;
		global::PlayerIOClient.PlayerIO.Connect
		(
			engineComponent.playerIOGameID,
			engineComponent.playerIOConnectionID,
			"user_name",
			string.Empty,
			string.Empty,
			OnPlayerIOConnected,
			OnPlayerIOConnectionError
		);
		
		// Polls once per frame until one of the PlayerIO callbacks changes the state.
		while(playerIOServiceState == PlayerIOServiceState.Connecting)
		{
			yield return null;
		}
		
		// Online configuration is fetched only when the flag is set and the connection succeeded,
		// and this step waits for that coroutine to finish.
		if(checkForOnlineUpdates && playerIOServiceState == PlayerIOServiceState.Connected)
		{
			Debug.Log("Looking for configurations updates online");
			yield return engineComponent.StartCoroutine( configuration.UpdateFromPlayerIO( playerIOClient.GameFS ) );
		}
		
		if(checkForOnlineUpdates)
		{
			yield return new WaitForSeconds(2.0f);
		}
		
		// Runs after any online update. Because of ||, a failed LoadConfiguration skips
		// playerProgress.Load entirely. Either failure is only logged, and startup continues.
		if( !configuration.LoadConfiguration() || !playerProgress.Load() )
		{
			Debug.LogError( "Missing important game data. Game will likely crash." );
		}
		
		// Services is read from the configuration, so this check comes after the configuration is
		// loaded.
		if(Services.ChartboostInterstitials)
		{
			ChartboostHelper.Init();
			ChartboostHelper.CacheInterstitial();
		}
		
		// Set last, so IsInitialized becomes true only after configuration and progress loading
		// have been attempted.
		engineState = MainEngineState.Initialized;
	}

	/// <summary>
	/// Called once, from Instance. Runs the synchronous setup and then hands the slow steps to
	/// InitOverTime; IsInitializing stays true until that coroutine ends.
	/// </summary>
	protected void Init()
	{
		engineState = MainEngineState.Initializing;
		
		appVersion.SetFromString(apkVersion.GetBundleVersion());
		
		// MainEngineComponent on this prefab supplies the frame rate and PlayerIO identifiers, and
		// every coroutine here runs on it.
		GameObject prefab = Resources.Load( "Engine" ) as GameObject; 
		
		if(prefab == null)
		{
			Debug.LogError( "Missing engine prefab. DOOMED!" );
		}
		
		GameObject instance = UnityEngine.Object.Instantiate( prefab ) as GameObject;
		instance.name = prefab.name;

		engineComponent = instance.GetComponent<MainEngineComponent>();
		
		if(engineComponent == null)
		{
			Debug.LogError( "Engine prefab is missing it's component. DOOMED!" );
		}
		// The constructor already read the preferences, but the mute events need the engine
		// component's object, so they can only be posted now.
		if(!musicEnabled)
		{
			AkSoundEngine.PostEvent( "Mute_Music", engineComponent.gameObject );
		}
		if(!soundsEnabled)
		{
			AkSoundEngine.PostEvent( "Mute_SFX", engineComponent.gameObject );
		}

		Application.targetFrameRate = engineComponent.targetFrameRate;
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		
		InitSocial();
		
		loadingSceneData.Load();
		
		mainEngine.isMusicPlaying = false;
		
		storeHelper.RequestProducts();
	
		if (CanRecordVideo()) 
		{
			Everyplay.SharedInstance.SetMaxRecordingMinutesLength(10);
		}
		
		// Started last. Its first step waits a frame, so Init returns while the engine is still
		// Initializing.
		engineComponent.StartCoroutine( InitOverTime() );
	}
	
	#region Public Interface
	
	public static bool MusicEnabled
	{
		get{ return Instance.musicEnabled; }
	}
	
	public static bool SoundsEnabled
	{
		get{ return Instance.soundsEnabled; }
	}
	
	public static bool EveryPlayEnabled
	{
		get{ return Instance.everyplayEnabled; }
	}
	
	public static bool EveryPlaySupported
	{
		get{ return false; }
	}
	
	/// <summary>
	/// Takes effect at once through the sound engine event. PlayerPrefs.Save then writes the
	/// preference to disk immediately instead of waiting for quit.
	/// </summary>
	public static void SetMusicEnabled( bool isEnabled ) 
	{
		Instance.musicEnabled = isEnabled;
		AkSoundEngine.PostEvent( isEnabled ? "UnMute_Music" : "Mute_Music", EngineComponent.gameObject );
		PlayerPrefs.SetInt( "music", isEnabled ? 1 : 0 );
		PlayerPrefs.Save();
	}
	
	public static void SetSoundEnabled( bool isEnabled ) 
	{
		Instance.soundsEnabled = isEnabled;
		AkSoundEngine.PostEvent( isEnabled ? "UnMute_SFX" : "Mute_SFX", EngineComponent.gameObject );
		PlayerPrefs.SetInt( "sfx", isEnabled ? 1 : 0 );
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Stores the preference only. No sound event is posted, and CanRecordVideo reads the flag.
	/// </summary>
	public static void SetEveryplayEnabled( bool isEnabled )
	{
		Instance.everyplayEnabled = isEnabled;
		PlayerPrefs.SetInt( "everyplay", isEnabled ? 1 : 0 );
		PlayerPrefs.Save();
	}
	
	internal static void SetLoadingScene( LoadingScene loadingScene )
	{
		Instance.loadingScene = loadingScene;
	}
	
	internal static void OnSceneStarted( BaseSceneData sceneData )
	{
	}
	
	internal static void OnModalLoaded( ModalLoader modalLoader )
	{
		Instance.lastLoadedModal = modalLoader;
	}
	
	/// <summary>
	/// Keeps one step of history: the old active scene becomes the previous scene unless the
	/// previous scene already equals it. Example: with previous null and active A, activating B
	/// gives previous A and active B. Unused assets are released after every activation.
	/// </summary>
	internal static void OnSceneActivated( BaseSceneData sceneData )
	{
		if(Instance.previousScene != Instance.activeScene)	
		{
			Instance.previousScene = Instance.activeScene;
		}
		
		Instance.activeScene = sceneData;
		
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Compares by reference, and calls Unload on every other scene in allScenes whatever its
	/// loading state.
	/// </summary>
	public static void UnloadScenesExcept( BaseSceneData sceneData )
	{
		for(int i = 0; i < Instance.allScenes.Count; i++)
		{
			if(Instance.allScenes[i] != sceneData)
			{
				Instance.allScenes[i].Unload();
			}
		}
	}
	
	public static void DeactivateScenesExcept( BaseSceneData sceneData )
	{
		for(int i = 0; i < Instance.allScenes.Count; i++)
		{
			if(Instance.allScenes[i] != sceneData)
			{
				Instance.allScenes[i].SetSceneActive( false );
			}
		}
	}
	
	/// <summary>
	/// Does nothing unless the active scene is fully loaded. Unloading first matters, because
	/// SwitchToScene returns at once for the active scene while it is still Loaded.
	/// </summary>
	public static void ReloadCurrentScene( SceneSwitchOptions options = SceneSwitchOptions.None )
	{
		BaseSceneData sceneData = Instance.activeScene;
		
		if( sceneData != null && sceneData.LoadingState == LoadingState.Loaded )
		{
			sceneData.Unload();
			SwitchToScene( sceneData, options );
		}
	}
	
	/// <summary>
	/// Starts loading only from Unloaded, so a scene that is already loading or loaded is left as
	/// it is.
	/// </summary>
	public static void PreloadScene( BaseSceneData sceneData )
	{
		if(sceneData.LoadingState == LoadingState.Unloaded)
		{
			sceneData.Load();
		}
	}
	
	/// <summary>
	/// Refuses the active scene with a warning. A loaded scene is unloaded, a loading one only
	/// produces a warning, and an unloaded one is ignored.
	/// </summary>
	public static void UnloadScene( BaseSceneData sceneData )
	{
		if( sceneData == Instance.activeScene )
		{
			Debug.LogWarning( "Cannot unload active scene : "+sceneData.SceneName );
			return;
		}
		
		switch(sceneData.LoadingState)
		{
			case LoadingState.Loaded:
			{
				sceneData.Unload();
				break;
			}
			case LoadingState.Loading:
			{
				Debug.LogWarning( "Not support for unloading scene while it's being loading : "+sceneData.SceneName );
				break;
			}
		}
	}
	
	/// <summary>
	/// Uses the history kept by OnSceneActivated. With no previous scene it logs an error and does
	/// nothing.
	/// </summary>
	public static void SwitchToPreviousScene( SceneSwitchOptions options = SceneSwitchOptions.None )
	{
		if(Instance.previousScene == null) 
		{
			Debug.LogError( "SwitchToPreviousScene without an existing previous scene" );
			return;
		}
		
		SwitchToScene( Instance.previousScene, options );
	}
	
	/// <summary>
	/// Returns early only when the target is already active and loaded. Every other scene is
	/// deactivated first, and UnloadOtherScenes takes precedence over UnloadLastScene when both
	/// flags are set.
	/// </summary>
	public static void SwitchToScene( BaseSceneData sceneData, SceneSwitchOptions options = SceneSwitchOptions.None )
	{
		if(sceneData == Instance.activeScene && sceneData.LoadingState == LoadingState.Loaded)
			return;
		
		DeactivateScenesExcept( sceneData );
		
		if(SceneSwitchOptionsExt.HasFlag(options, SceneSwitchOptions.UnloadOtherScenes))
		{
			UnloadScenesExcept( sceneData );
		}
		else if(SceneSwitchOptionsExt.HasFlag(options, SceneSwitchOptions.UnloadLastScene) && Instance.activeScene != null)
		{
			Instance.activeScene.Unload();
		}
		
		// A loaded scene is shown directly unless RequiresLoadingScreen is set. A loading or
		// unloaded scene always goes through the loading scene, and an unloaded one starts loading
		// first. The ads, progress and rating flags are only passed on to the loading scene.
		switch(sceneData.LoadingState)
		{
			case LoadingState.Loaded:
			{
				if(SceneSwitchOptionsExt.HasFlag(options, SceneSwitchOptions.RequiresLoadingScreen))
				{
					LoadingScene.StartLoading
					(
						sceneData: sceneData, 
						displayAds: SceneSwitchOptionsExt.HasFlag(options, SceneSwitchOptions.DisplayAds),
						showProgress: SceneSwitchOptionsExt.HasFlag(options, SceneSwitchOptions.ShowProgress),
						showRating: SceneSwitchOptionsExt.HasFlag(options, SceneSwitchOptions.ShowRating)
					);
				}
				else
				{
					sceneData.SetSceneActive( true );
				}
				break;
			}
			case LoadingState.Loading:
			{
				LoadingScene.StartLoading
				(
					sceneData: sceneData, 
					displayAds: SceneSwitchOptionsExt.HasFlag(options, SceneSwitchOptions.DisplayAds),
					showProgress: SceneSwitchOptionsExt.HasFlag(options, SceneSwitchOptions.ShowProgress),
					showRating: SceneSwitchOptionsExt.HasFlag(options, SceneSwitchOptions.ShowRating)
				);
				break;
			}
			case LoadingState.Unloaded:
			{
				sceneData.Load();
				LoadingScene.StartLoading
				(
					sceneData: sceneData, 
					displayAds: SceneSwitchOptionsExt.HasFlag(options, SceneSwitchOptions.DisplayAds),
					showProgress: SceneSwitchOptionsExt.HasFlag(options, SceneSwitchOptions.ShowProgress),
					showRating: SceneSwitchOptionsExt.HasFlag(options, SceneSwitchOptions.ShowRating)
				);
				break;
			}
		}
	}
	
	/// <summary>
	/// Posts only when no music is marked as playing, so the first call wins until StopMusic clears
	/// the flag.
	/// </summary>
	public static void StartMusic( string musicEventName )
	{
		if( !Instance.isMusicPlaying )
		{
			AkSoundEngine.PostEvent( musicEventName, Instance.engineComponent.gameObject );
			Instance.isMusicPlaying = true;
		}
	}
	
	/// <summary>
	/// Posts the given event and clears the flag so that StartMusic can post again. Both steps are
	/// skipped when the engine component is missing.
	/// </summary>
	public static void StopMusic( string musicEventName )
	{
		if( Instance.engineComponent != null )
		{
			AkSoundEngine.PostEvent( musicEventName, Instance.engineComponent.gameObject );
			Instance.isMusicPlaying = false;
		}
	}
	
	/// <summary>
	/// These sound helpers post nothing when there is no engine component.
	/// </summary>
	public static void PlaySoundForward()
	{
		if( Instance.engineComponent != null )
		{
			AkSoundEngine.PostEvent( "Play_Forward", Instance.engineComponent.gameObject );
		}

	}
	
	public static void PlaySoundBack()
	{
		if( Instance.engineComponent != null )
		{
			AkSoundEngine.PostEvent( "Play_Back", Instance.engineComponent.gameObject );
		}
	}
	
	public static void PlaySoundBuy()
	{
		if( Instance.engineComponent != null )
		{
			AkSoundEngine.PostEvent( "Play_Buy_Item", Instance.engineComponent.gameObject );
		}
	}
	#endregion
	
	/// <summary>
	/// Requires both the Everyplay service flag and the user's setting, then defers to
	/// EveryPlaySupported.
	/// </summary>
	public static bool CanRecordVideo()
	{
		if (!Services.Everyplay || !Instance.everyplayEnabled) 
		{
			return false;
		}
		
		return EveryPlaySupported;
	}

	public static void ShowAchievementUI() {

		PlaySoundForward ();

		SocialGamingHelper.ShowAchievementsUI ();
	}

	public static void ShowLeaderboardUI() {

		PlaySoundForward ();

		SocialGamingHelper.ShowLeaderboardUI ();
	}
}
