// Stand-in for the Google Play billing plug-in's purchase record (GooglePurchase).
public class GooglePurchase
{
	public string productId;
	public string orderId;
	public string developerPayload;

	public GooglePurchase(string productId, string orderId, string developerPayload)
	{
		this.productId = productId;
		this.orderId = orderId;
		this.developerPayload = developerPayload;
	}

	public override string ToString() { return "GooglePurchase " + productId + " order " + orderId; }
}
