/// <summary>
/// Decides whether the hero of this option may be selected.
/// </summary>
public delegate bool HeroSelectionPredicate(HeroSelectionOption option);
