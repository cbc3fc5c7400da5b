/// <summary>
/// The three heroes. The values index PlayerProgress.CharacterSaveStates (tank 0, range 1,
/// magic 2), and the names are saved in the "selectedHero" JSON key.
/// </summary>
public enum HeroClass
{
    Tank = 0,   // the knight
    Range = 1,  // the archer
    Magic = 2   // the wizard
}
