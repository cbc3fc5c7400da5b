/// <summary>
/// Decides whether the item of this option may be selected.
/// </summary>
public delegate bool ItemSelectionPredicate(ItemSelectionOption option);
