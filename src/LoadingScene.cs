/*
 * Drives the loading overlay that stays up while another scene's data loads. StartLoading records
 * the target, mutes enemy and trap audio, fills in the level progress display and may start one
 * interstitial ad and a rating prompt. FixedUpdate then waits until the minimum delay has passed,
 * the target reports Loaded and no ad is showing, activates the target and hides the overlay.
 * PlayHaven callbacks clear the showing flag for the matching request and unsubscribe all four
 * handlers.
 */
using UnityEngine;
using System.Collections;

public class LoadingSceneData : BaseSceneData
{
	public static string LoadSceneName = "Loading";
	
	public LoadingSceneData(MainEngine engine) : base (engine)	{ useSynchronizedLoading = true; }
	
	public LoadingScene LoadingScene { get { return (LoadingScene)scene; } }
	public override string SceneName { get { return LoadSceneName; } }
}

public class LoadingScene : BaseScene
{
	#region Variables
	
	// Inspector
	[SerializeField]
	protected float minimumLoadingDelay;
	public GameObject progressRoot;
	public GameObject currentLevelIcon;
	public GameObject bestLevelIcon;
	public GameObject bestSection;
	public GameObject secondTrack;
	public tk2dTextMesh currentLevelName;
	public tk2dTextMesh bestLevelName;
	public float iconDeltaX;
	public float iconDeltaY;
	public Vector2 iconStartingPos;
	public GameObject gameCenterProfile;
	public GameObject[] friendIndicators;
	public GameObject googlePlayProfile; 
	public GameObject[] googlePlayFriendIndicators;
	
	// State
	protected static LoadingScene localInstance;
	/// <summary>
	/// Scene waiting behind the overlay; while null, FixedUpdate keeps the overlay hidden.
	/// </summary>
	protected BaseSceneData loadingSceneData;
	/// <summary>
	/// Time.time at StartLoading, compared with minimumLoadingDelay.
	/// </summary>
	protected float loadingStart;
	/// <summary>
	/// Id from PlayHaven ContentRequest; 0 means the request failed at once. Callbacks that carry
	/// other ids are ignored.
	/// </summary>
	private int adRequestId;
	/// <summary>
	/// True from a successful PlayHaven request until its dismiss or error callback arrives.
	/// </summary>
	private bool isPlayHavenShowingAd;
	
	#endregion
	
	#region Properties
	
	public LoadingSceneData SceneData
	{
		get
		{
			return (LoadingSceneData)sceneData;
		}
	}
	
	public static LoadingScene Instance
	{
		get
		{
			return localInstance;
		}
	}
	
	public BaseSceneData LoadingSceneData
	{
		get
    	{
			return sceneData;
		}
    }
	
	#endregion
	
	#region Finders And Updaters
	
	public void StartLoading(BaseSceneData sceneData, bool displayAds, bool showProgress = false, bool showRating = false)
	{
		AkSoundEngine.SetState("Enemies_Volume","Mute");
		AkSoundEngine.SetState("Traps_Volume","Mute");
		
		this.loadingSceneData = sceneData;
		loadingStart = Time.time;
		LocalGameObject.SetActive(true);
	
		// Setup progress display
		UpdateProgress(showProgress);
		
		// Show ad if needed
		if (displayAds && MainEngine.ShouldDisplayAds)
		{
			bool showChartBoost = MainEngine.Services.ChartboostInterstitials;
			bool showPlayHaven = MainEngine.Services.PlayHavenInterstitials;
			
			// Only one at a time due to playhaven
			
			if(showChartBoost && showPlayHaven)
			{
				// With both networks on, PlayHaven takes every PlayHavenInterval-th ad and
				// Chartboost the rest, e.g. an interval of 3 gives PlayHaven the counts 0, 3 and
				// 6.
				showPlayHaven = (MainEngine.Services.TotalAdsDisplayed % MainEngine.Services.PlayHavenInterval == 0);
				showChartBoost = !showPlayHaven;
			}
			
			if (showChartBoost) 
			{
				Debug.Log("Charboost interstitial");
				ChartboostHelper.ShowInterstitial();
				ChartboostHelper.CacheInterstitial();
			} 
			else if (showPlayHaven)
			{
				// Subscribed before ContentRequest; OnDismissedAd and OnAdError each remove all
				// four once their request id matches.
				PlayHavenManager.instance.OnDismissContent += OnDismissedAd;
				PlayHavenManager.instance.OnErrorContentRequest += OnAdError;
				PlayHavenManager.instance.OnErrorOpenRequest += OnAdError;
				PlayHavenManager.instance.OnErrorMetadataRequest += OnAdError;
				
				adRequestId = PlayHavenManager.instance.ContentRequest("interstitial");
				
				// If there was an immediate error, don't wait for the ad
				if(adRequestId == 0)
				{
					// On a zero id the handlers come off at once and FixedUpdate does not wait for
					// a PlayHaven ad.
					PlayHavenManager.instance.OnDismissContent -= OnDismissedAd;
					PlayHavenManager.instance.OnErrorContentRequest -= OnAdError;
					PlayHavenManager.instance.OnErrorOpenRequest -= OnAdError;
					PlayHavenManager.instance.OnErrorMetadataRequest -= OnAdError;
					
					isPlayHavenShowingAd = false;
				}
				else
				{
					isPlayHavenShowingAd = true;
				}
			}
			
			// Counted unless PlayHaven was chosen and its request returned 0.
			if (!showPlayHaven || adRequestId != 0)
			{
				MainEngine.Services.TotalAdsDisplayed++;
			}
		}
		
		if(showRating)
		{
			RateMe.askToRate("com.example.adventuregame", LocalizationManager.String("rate_title"), LocalizationManager.String("rate_message_Android"), LocalizationManager.String("rate_ratenow"), LocalizationManager.String("rate_asklater"), LocalizationManager.String("rate_nothanks"));
		}
	}
	
	protected void OnDismissedAd(int requestId, PlayHaven.DismissType dismissType)
	{
		// Matching on the id stops a late callback from an earlier request from clearing the
		// current flag.
		if(requestId == adRequestId)
		{
			isPlayHavenShowingAd = false;
			PlayHavenManager.instance.OnDismissContent -= OnDismissedAd;
			PlayHavenManager.instance.OnErrorContentRequest -= OnAdError;
			PlayHavenManager.instance.OnErrorOpenRequest -= OnAdError;
			PlayHavenManager.instance.OnErrorMetadataRequest -= OnAdError;
		}
	}
	
	protected void OnAdError(int requestId, PlayHaven.Error error)
	{
		if(requestId == adRequestId)
		{
			isPlayHavenShowingAd = false;
			PlayHavenManager.instance.OnDismissContent -= OnDismissedAd;
			PlayHavenManager.instance.OnErrorContentRequest -= OnAdError;
			PlayHavenManager.instance.OnErrorOpenRequest -= OnAdError;
			PlayHavenManager.instance.OnErrorMetadataRequest -= OnAdError;
		}
	}
	
	protected bool IsShowingAd()
	{
		// An ad from either network holds the overlay in FixedUpdate.
		return isPlayHavenShowingAd || ChartboostHelper.IsShowingAd;
	}
	
	#endregion
	
	#region MonoBehaviour
	
	protected override void Awake()
	{
		base.Awake();
		
		localInstance = this;
		MainEngine.SetLoadingScene(this);
	}
	
	protected override void Start()
	{
		base.Start();
		
		sceneData = MainEngine.LoadingSceneData.OnSceneStarted(this);
	}
	
	public override void FixedUpdate()
	{
		base.FixedUpdate();
		
		if (loadingSceneData != null)
		{	
			// All three must hold: with the 1.2 second default delay, a scene that loads after 0.5
			// seconds still waits until 1.2 seconds have passed.
			if (Time.time - loadingStart > minimumLoadingDelay 
				&& loadingSceneData.LoadingState == LoadingState.Loaded && !IsShowingAd())
			{
				loadingSceneData.SetSceneActive(true);
				LocalGameObject.SetActive(false);
				// Clearing the target makes later calls just keep the overlay hidden.
				loadingSceneData = null;
			}
		}
		else
		{
			LocalGameObject.SetActive(false);
		}
	}
	
	protected void Reset()
	{
		// Unity calls Reset in the editor when the component is added or reset, giving the delay
		// its default.
		minimumLoadingDelay = 1.2f;
	}
	
	#endregion
	
	#region BaseScene
	
	public override IEnumerator InitScene()
	{
		yield return null;
	}
	
	protected void OnSceneActivated()
	{
		
	}
	
	protected void OnSceneDeactivated()
	{
		
	}
	
	#endregion
	
	#region Find & Update
	
	protected void UpdateProgress(bool showProgress)
	{
		if (!showProgress)
		{
			progressRoot.SetActive(false);
			return;
		}

		progressRoot.SetActive(true);
		
		int currentLevelIndex = MainEngine.PlayerProgress.ExpeditionState.currentLevelIndex;
		int bestLevelIndex = MainEngine.PlayerProgress.CompletionState.bestLevelIndex;
		LevelPack mainLevels = MainEngine.Levels.GetLevelPack("main");
		int levelCount = mainLevels.LevelCount;
		
		string currentLevelNameStr = mainLevels.GetLevelConfiguration(currentLevelIndex).LevelName;
		string bestLevelNameStr = "";
		
		tk2dTextMeshExt.SetText(currentLevelName, currentLevelNameStr);
		
		// The second track row appears once either index is at or past the level count, the point
		// where PlaceIndicatorAtLevelIndex wraps to the next row.
		secondTrack.SetActive(currentLevelIndex >= levelCount || bestLevelIndex >= levelCount);
		
		PlaceIndicatorAtLevelIndex(currentLevelIcon, currentLevelIndex, levelCount);
		
		// The best-level marker stays hidden during the first expedition or while no best level is
		// recorded (negative index).
		if (MainEngine.PlayerProgress.CompletionState.expeditionCounter <= 1 || bestLevelIndex < 0)
		{
			bestSection.SetActive(false);
			bestLevelIcon.SetActive(false);
		}
		else
		{
			bestSection.SetActive(true);
			bestLevelIcon.SetActive(true);
			bestLevelNameStr = mainLevels.GetLevelConfiguration(bestLevelIndex).LevelName;
			tk2dTextMeshExt.SetText(bestLevelName, bestLevelNameStr);
			
			PlaceIndicatorAtLevelIndex(bestLevelIcon, bestLevelIndex, levelCount);
		}
		
		// init friends
		for ( int i = 0 ; i < friendIndicators.Length ; i++)
		{
			// Every friend indicator starts hidden; of the profiles, only Google Play is shown
			// again, when signed in.
			friendIndicators[i].SetActive(false);	
		}
		
		for ( int i = 0 ; i < googlePlayFriendIndicators.Length ; i++)
		{
			googlePlayFriendIndicators[i].SetActive(false);	
		}
		
		gameCenterProfile.SetActive(false);
		googlePlayProfile.SetActive(false);
		
		if (SocialGamingHelper.IsAuthenticated)
		{
			// Shown only when SocialGamingHelper reports authentication; the Game Center profile
			// stays hidden.
			googlePlayProfile.SetActive(true);
			googlePlayProfile.GetComponent<GooglePlayProfileData>().UpdateInfo();
		}
	}
	
	protected void PlaceIndicatorAtLevelIndex(GameObject indicator, int levelIndex, int levelCount)
	{
		float finalPositionX = iconStartingPos.x;
		float finalPositionY = iconStartingPos.y;
		
		// X moves one step per level and wraps every levelCount levels, and Y alternates between
		// two rows. With 10 levels, index 13 sits 3 steps right on the second row, and index 23
		// sits 3 steps right on the first row again.
		finalPositionX = iconStartingPos.x + (levelIndex % levelCount) * iconDeltaX;
		finalPositionY = iconStartingPos.y + ((levelIndex / levelCount) % 2) * iconDeltaY;
			
		indicator.transform.SetLocalPosition2D(new Vector2(finalPositionX, finalPositionY));
	}
	
	#endregion
}
