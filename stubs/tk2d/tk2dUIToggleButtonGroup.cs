// Stand-in for 2D Toolkit's tk2dUIToggleButtonGroup: a radio group; SelectedIndex turns on that toggle, the others off, and raises OnChange.
using System;
using UnityEngine;

public class tk2dUIToggleButtonGroup : MonoBehaviour
{
    [SerializeField] protected tk2dUIToggleButton[] toggleBtns = new tk2dUIToggleButton[0];
    [SerializeField] protected int selectedIndex;

    public event Action<tk2dUIToggleButtonGroup> OnChange;

    public tk2dUIToggleButton[] ToggleBtns { get { return toggleBtns; } }

    public void AddToggleButtons(tk2dUIToggleButton[] buttons)
    {
        toggleBtns = buttons ?? new tk2dUIToggleButton[0];
        ApplySelection();
    }

    public int SelectedIndex
    {
        get { return selectedIndex; }
        set
        {
            if (selectedIndex != value)
            {
                selectedIndex = value;
                ApplySelection();
                if (OnChange != null) { OnChange(this); }
            }
        }
    }

    public tk2dUIToggleButton SelectedToggleButton
    {
        get { return selectedIndex >= 0 && selectedIndex < toggleBtns.Length ? toggleBtns[selectedIndex] : null; }
    }

    protected void ApplySelection()
    {
        for (int i = 0; i < toggleBtns.Length; i++)
        {
            if (toggleBtns[i] != null)
            {
                toggleBtns[i].IsOn = i == selectedIndex;
            }
        }
    }

    protected void Awake()
    {
        ApplySelection();
    }
}
