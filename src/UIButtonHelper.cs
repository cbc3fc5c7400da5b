using UnityEngine;

/// <summary>
/// A tk2d button with a text label. OnClick is raised for clicks on the button while this component
/// is enabled, so disabling it disables the button.
/// </summary>
public class UIButtonHelper : MonoBehaviour
{
	public tk2dUIItem	button;		// Defaults to the tk2dUIItem on this object
	public tk2dTextMesh	label;		// Defaults to the first tk2dTextMesh under this object

	public event System.Action OnClick;

	public string Text
	{
		get { return Label.text; }
		set { Label.SetText(value); }
	}

	protected tk2dTextMesh Label
	{
		get
		{
			if (label == null)
			{
				label = GetComponentInChildren<tk2dTextMesh>();
			}
			return label;
		}
	}

	protected void Awake()
	{
		if (button == null)
		{
			button = GetComponent<tk2dUIItem>();
		}
		// A helper used only as a label has no button.
		if (button != null)
		{
			button.OnClick += OnButtonClicked;
		}
	}

	protected void OnDestroy()
	{
		if (button != null)
		{
			button.OnClick -= OnButtonClicked;
		}
	}

	/// <summary>
	/// Sets the label and bounces it, like tk2dTextMeshExt.SetTextWithBounce.
	/// </summary>
	public void SetTextWithBounce(string text, float bounceScale, float duration)
	{
		Label.SetTextWithBounce(text, bounceScale, duration);
	}

	protected void OnButtonClicked()
	{
		if (enabled && OnClick != null)
		{
			OnClick();
		}
	}
}
