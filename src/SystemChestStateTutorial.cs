/*
 * Reacts to the opening of a ChestData on the same GameObject by activating the enableOnOpen
 * objects and deactivating the disableOnOpen ones.
 */
using UnityEngine;

public class SystemChestStateTutorial : BaseSystem {
	public GameObject[] enableOnOpen;
	public GameObject[] disableOnOpen;
	protected ChestData chest;
	protected override void Awake() {
		base.Awake();
		chest = GetComponent<ChestData>();
	}
	protected override void RegisterDataEvents() {
		base.RegisterDataEvents();
		// Without a ChestData nothing is subscribed, and unregistering checks for it as well.
		if(chest == null) {
			return;
		}
		chest.OnOpen += OnChestOpen;
	}
	
	protected override void UnregisterDataEvents() {
		if(chest != null) {
			chest.OnOpen -= OnChestOpen;
		}
		base.UnregisterDataEvents();
	}
	private void OnChestOpen(ChestData chest) {
		foreach(GameObject go in enableOnOpen) {
			go.SetActive(true);
		}
		foreach(GameObject go in disableOnOpen) {
			go.SetActive(false);
		}
	}
}
