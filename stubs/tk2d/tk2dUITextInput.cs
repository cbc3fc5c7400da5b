// Stand-in for 2D Toolkit's tk2dUITextInput: no keyboard; Text is set directly, cut to maxCharacterLength.
using UnityEngine;

public class tk2dUITextInput : MonoBehaviour
{
    public int maxCharacterLength = 30;
    [SerializeField] protected string text = "";

    public string Text
    {
        get { return text; }
        set
        {
            string v = value ?? "";
            text = v.Length > maxCharacterLength ? v.Substring(0, maxCharacterLength) : v;
        }
    }
}
