// Stand-in for the iOS NativePathsBinding plug-in: the Application Support folder is the persistent data path.
using UnityEngine;

public static class NativePathsBinding
{
	public static string GetApplicationSupportPath() { return Application.persistentDataPath; }
}
