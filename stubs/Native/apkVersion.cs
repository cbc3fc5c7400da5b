// Stand-in for the native apkVersion plug-in: the app's version string, a setting that the player or a test may
// change (default "1.0").
public static class apkVersion
{
	public static string BundleVersion = "1.0";

	public static string GetBundleVersion() { return BundleVersion; }
}
