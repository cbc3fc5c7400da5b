/*
 * Lets an item be picked by a body whose PickerData accepts this item's own PickerData type.
 * Trigger contact assigns CollidingBody, and its setter checks the type, raises OnPicked and marks
 * the item picked. Drop only records the request and scatter settings; a scattered drop also turns
 * picking off.
 */
using UnityEngine;

public class PickableData : MonoBehaviour {
	
	protected Rigidbody collidingBody;

	private PickerData pickerType;
	
	private bool picked;
	public bool doDrop;
	private bool dropAnimated;

	public bool pickEnabled = true;
	
	public event OnPickedHandler OnPicked;
	
	public Rigidbody CollidingBody { 
		get {
			return collidingBody;
		}
		set {
			PickerData potentialPicker = value.GetComponent<PickerData>();
			// The item itself needs a PickerData, which Awake caches as the type it accepts. Once
			// picked, later contacts are ignored.
			if (pickerType != null && potentialPicker != null && !picked && pickEnabled) {
				if (!potentialPicker.IsPicker(pickerType.PickerType)) {
					return;
				}
				collidingBody = value;
				if (OnPicked != null) {
					OnPicked(this);
					// picked is set only when OnPicked has a subscriber, so with none the item can
					// be re-evaluated on every trigger contact.
					picked=true;
				}
			}
		}
	}

	private int dropScatterRange;

	public int DropScatterRange {
		get { return dropScatterRange; }
	}

	public bool DropAnimated {
		get { return dropAnimated; }
	}

	private void Awake() {
		pickerType = GetComponent<PickerData>();
	}

	// A picker's body touching the item picks it (also once a scattered drop has landed).
	private void OnTriggerStay(Collider other) {
		if (other.attachedRigidbody != null) {
			CollidingBody = other.attachedRigidbody;
		}
	}

	public void Drop(bool scatterAnim = false, int scatterRange = 0) {
		dropScatterRange = scatterRange;
		dropAnimated = scatterAnim;
		doDrop = true;
		if (scatterAnim)
		{
			// Picking stays off until other code sets pickEnabled again.
			pickEnabled = false;
		}
	}
}
