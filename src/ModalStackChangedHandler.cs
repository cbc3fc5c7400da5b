/// <summary>
/// Raised by SceneModalState after a modal opens or closes, with the modal that was on top before.
/// </summary>
public delegate void ModalStackChangedHandler(SceneModalState state, ModalData previousTopModal);
