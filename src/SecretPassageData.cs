/*
 * Holds a secret passage's open and available flags. Assigning IsOpen plays the secret passage
 * sound and raises OnOpened, and assigning IsAvailable raises OnAvailabilityChanged, even when the
 * value is unchanged.
 */
using UnityEngine;

public class SecretPassageData : BaseComponent {
	public GameObject passageRoot;
	public GameObject closedPassageRoot;
	public FogBlockerData fogBlocker;
	public bool isInitiallyOpenned;
	
	private bool isOpen;
	public bool IsOpen {
		get {
			return isOpen;
		}
		set {
			isOpen = value;
			AkSoundEngine.PostEvent("Play_Secret_Passage", this.gameObject);
			if (null != OnOpened) {
				OnOpened(this);
			}
		}
	}
	
	private bool isAvailable;
	public bool IsAvailable {
		get {
			return isAvailable;
		}
		set {
			isAvailable = value;
			if (null != OnAvailabilityChanged) {
				OnAvailabilityChanged(this);
			}
		}
	}
	
	public event SecretPassageEventHandler OnAvailabilityChanged;
	public event SecretPassageEventHandler OnOpened;
	
	/// <summary>
	/// Fields are set directly here, so the starting state plays no sound and raises no events.
	/// </summary>
	protected void Awake() {
		isOpen = isInitiallyOpenned;
		isAvailable = false;
	}
}
