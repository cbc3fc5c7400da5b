/// <summary>
/// Modal scenes a BaseScene can load; ModalLoader.GetSceneNameFor maps each to its scene name.
/// </summary>
public enum ModalId
{
	Store,
	Options
}
