// Stand-in for 2D Toolkit's tk2dUITextInput: no keyboard; Text is set directly, or typed through SimulateTextEntry.
using System;
using UnityEngine;

public class tk2dUITextInput : MonoBehaviour
{
    public int maxCharacterLength = 30;
    [SerializeField] protected string text = "";

    /// <summary>Raised when the player changes the text.</summary>
    public event Action<tk2dUITextInput> OnTextChange;

    public string Text
    {
        get { return text; }
        set
        {
            string v = value ?? "";
            text = v.Length > maxCharacterLength ? v.Substring(0, maxCharacterLength) : v;
        }
    }

    /// <summary>The player types newText into the field: Text changes and OnTextChange is raised.</summary>
    public void SimulateTextEntry(string newText)
    {
        Text = newText;
        if (OnTextChange != null) { OnTextChange(this); }
    }
}
