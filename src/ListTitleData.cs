using UnityEngine;

/// <summary>
/// A tier title row of the team setup equipment lists.
/// </summary>
public class ListTitleData : MonoBehaviour
{
	public tk2dTextMesh title;
}
