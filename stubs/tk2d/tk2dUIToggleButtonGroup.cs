// Stand-in for 2D Toolkit's tk2dUIToggleButtonGroup: a radio group's selected index, raising OnChange when it changes
// (no toggle buttons are drawn or pressed here).
using System;
using UnityEngine;

public class tk2dUIToggleButtonGroup : MonoBehaviour
{
    [SerializeField] protected int selectedIndex;

    public event Action<tk2dUIToggleButtonGroup> OnChange;

    public int SelectedIndex
    {
        get { return selectedIndex; }
        set
        {
            if (selectedIndex != value)
            {
                selectedIndex = value;
                if (OnChange != null) { OnChange(this); }
            }
        }
    }
}
