/*
 * On Start and whenever called again, shows the badge and disables the UI item if double coins are
 * owned; otherwise it hides the badge and re-enables the item.
 */
using UnityEngine;

public class PurchasedBadgeUpdateData : MonoBehaviour {

	public GameObject badge;

	protected tk2dSlicedSprite bgSprite;
	protected tk2dUIItem uiItem;

	// Use this for initialization
	void Awake() {
		bgSprite = GetComponent<tk2dSlicedSprite>();
		uiItem = GetComponent<tk2dUIItem>();
	}

	void Start () {
		UpdatePurchaseStatus();
	}

	public void UpdatePurchaseStatus() {
		if (MainEngine.CurrencyManager.HasDoubleCoins) {
			badge.Show();
			uiItem.enabled = false;
		}
		else {
			badge.Hide();
			uiItem.enabled = true;
		}
	}
}
