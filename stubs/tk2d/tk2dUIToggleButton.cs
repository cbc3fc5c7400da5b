// Stand-in for 2D Toolkit's tk2dUIToggleButton: an on/off state with its change event; no drawing.
using System;
using UnityEngine;

public class tk2dUIToggleButton : MonoBehaviour
{
    [SerializeField] protected bool isOn;

    public event Action<tk2dUIToggleButton> OnToggle;

    public bool IsOn
    {
        get { return isOn; }
        set
        {
            if (isOn != value)
            {
                isOn = value;
                if (OnToggle != null) { OnToggle(this); }
            }
        }
    }
}
