// Stand-in for the native apkVersion plug-in: the app's version string, a setting with a default.
public static class apkVersion
{
	/// <summary>The version GetBundleVersion returns; the player or a test sets it.</summary>
	public static string BundleVersion = "1.0";

	public static string GetBundleVersion() { return BundleVersion; }
}
