/*
 * Leaves the help screen: the back button or the Escape key plays the back sound, then returns to
 * the previous scene and unloads this one.
 */
using UnityEngine;

public class SystemHelpController : BaseSystem {
	[SerializeField]
	protected tk2dUIItem backButton;
	
	protected override void RegisterDataEvents() {
		backButton.OnClick += OnBackButtonClicked;
	}
	
	protected override void UnregisterDataEvents() {
		backButton.OnClick -= OnBackButtonClicked;
	}
	
	private void OnBackButtonClicked() {
		MainEngine.PlaySoundBack();
		MainEngine.SwitchToPreviousScene(SceneSwitchOptions.UnloadLastScene);
	}
	
	/// <summary>
	/// On Android, Unity reports the hardware back key as Escape.
	/// </summary>
	private void Update() {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			OnBackButtonClicked();
		}
	}
}
