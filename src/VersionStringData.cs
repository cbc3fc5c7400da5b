/*
 * At start, sets the sibling text mesh to the app version and the configuration version joined by
 * a hyphen.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dTextMesh))]
public class VersionStringData : MonoBehaviour {
	protected tk2dTextMesh versionText;
	
	private void Awake() 
	{
		versionText = GetComponent<tk2dTextMesh>();
	}
	
	private void Start() 
	{
		versionText.SetText(MainEngine.AppVersion.ToString() + "-" + MainEngine.Configuration.Version);
	}
}
