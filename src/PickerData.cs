/*
 * Declares which kinds of picker an object is. IsPicker accepts an exact match or All, and never
 * accepts anything when the type is None; for example, an All picker accepts Monster.
 */
using UnityEngine;

public class PickerData : MonoBehaviour {
	public SupportedPickers PickerType = SupportedPickers.Adventurer;

	public bool IsPicker(SupportedPickers picker) {
		return (picker == PickerType || PickerType == SupportedPickers.All) && PickerType != SupportedPickers.None;
	}

	public enum SupportedPickers {
		None = 0,
		Adventurer = 1 << 0,
		Monster = 1 << 1,
		All = 3
	};
}
