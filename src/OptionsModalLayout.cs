/// <summary>
/// Layouts of the options modal: with the expedition buttons (game preparation) or without (team setup).
/// </summary>
public enum OptionsModalLayout
{
	WithExpedition,
	WithoutExpedition
}
