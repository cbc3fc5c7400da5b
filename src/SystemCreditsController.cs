/*
 * Scrolls a credits object upward each frame at scrollSpeed and wraps it back once it passes the
 * span from startY to endY. The automatic scroll pauses while the user drags the scroll area. The
 * back button or Escape returns to the previous scene.
 */
using UnityEngine;

public class SystemCreditsController : BaseSystem {
	[SerializeField]
	protected tk2dUIItem backButton;
	public GameObject credits;
	public float startY;
	public float scrollSpeed = 200.0f;
	public float endY = 2000f;
	public tk2dUIScrollableArea scrollArea;
	protected float startTime;
	protected Sequence sequence;
	protected bool manualScrolling = false;
	protected float manualScrollStartY;
	protected float manualScrollDeltaY;
	protected float manualScrollStartTime;
	protected float manualScrollDeltaTime;
	
	protected override void Awake() {
		base.Awake();
	}
	
	protected override void Start() {
		base.Start();
		credits.transform.localPosition = new Vector3(0, startY, 0);
	}
	
	public void OnSceneActivated() {
		startTime = Time.time;
	}
	
	protected override void RegisterDataEvents() {
		backButton.OnClick += OnBackButtonClicked;
		scrollArea.OnScrollStart += OnScrollStart;
		scrollArea.OnRelease += OnScrollRelease;
	}
	
	protected override void UnregisterDataEvents() {
		backButton.OnClick -= OnBackButtonClicked;
		scrollArea.OnScrollStart -= OnScrollStart;
		scrollArea.OnRelease -= OnScrollRelease;
	}
	
	private void OnScrollStart(tk2dUIScrollableArea area) {
		// While this flag is set, Update returns early, so neither the auto-scroll nor the Escape
		// check runs during a drag.
		manualScrolling = true;
		manualScrollStartY = credits.transform.position.y;
		manualScrollStartTime = Time.time;
	}
	
	private void OnScrollRelease(tk2dUIScrollableArea area) {
		manualScrolling = false;
		manualScrollDeltaY = credits.transform.position.y - manualScrollStartY;
		manualScrollDeltaTime = Time.time - manualScrollStartTime;
	}
	
	private void OnBackButtonClicked() {
		MainEngine.PlaySoundBack();
	  MainEngine.SwitchToPreviousScene(SceneSwitchOptions.UnloadLastScene);
		// The menu music is stopped only when the game scene is already loaded.
		if (MainEngine.GameSceneData.LoadingState == LoadingState.Loaded) {
      MainEngine.StopMusic("Stop_Main_Menu");
    }
	}
	
	private void Update() {
		if(manualScrolling) {
			return;
		}
		Vector3 pos = credits.transform.position;
		float newY = pos.y + scrollSpeed * Time.deltaTime;
		if(newY > endY - startY) {
			scrollArea.ScrollTo(0);
		}
		// The position wraps by the span: with startY 0, endY 2000 and y moving from 1990 to 2010,
		// ScrollTo(0) is called and y becomes 10.
		float roundY = newY % (endY - startY);
		pos.y = roundY;
		credits.transform.position = pos;
		
		if(Input.GetKeyDown(KeyCode.Escape)) {
			OnBackButtonClicked();
		}
	}
}
