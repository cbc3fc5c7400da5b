/*
 * Reacts to the breaking of a DestructableData on the same GameObject by activating the
 * enableOnBreak objects and deactivating the disableOnBreak ones.
 */
using UnityEngine;

public class SystemCrateStateTutorial : BaseSystem {
	public GameObject[] enableOnBreak;
	public GameObject[] disableOnBreak;
	protected DestructableData destructable;
	protected override void Awake() {
		base.Awake();
		destructable = GetComponent<DestructableData>();
	}
	protected override void RegisterDataEvents() {
		base.RegisterDataEvents();
		// Without a DestructableData no handler is attached, and unregistering skips it as well.
		if(destructable == null) {
			return;
		}
		destructable.OnBreak += OnCrateBreak;
	}
	
	protected override void UnregisterDataEvents() {
		if(destructable != null) {
			destructable.OnBreak -= OnCrateBreak;
		}
		base.UnregisterDataEvents();
	}
	private void OnCrateBreak(DestructableData crate) {
		foreach(GameObject go in enableOnBreak) {
			go.SetActive(true);
		}
		foreach(GameObject go in disableOnBreak) {
			go.SetActive(false);
		}
	}
}
