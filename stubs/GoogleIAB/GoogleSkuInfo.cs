// Stand-in for the Google Play billing plug-in's product details (GoogleSkuInfo).
public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string description;
	public string price;

	public GoogleSkuInfo(string productId, string title, string description, string price)
	{
		this.productId = productId;
		this.title = title;
		this.description = description;
		this.price = price;
	}

	public override string ToString() { return "GoogleSkuInfo " + productId + " '" + title + "' " + price; }
}
