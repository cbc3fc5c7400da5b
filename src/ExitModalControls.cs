/*
 * Bundles one modal's text mesh and its accept and cancel buttons as serializable scene
 * references.
 */
using UnityEngine;

[System.Serializable]
public class ExitModalControls
{
    public ModalData              modal;
    public tk2dTextMesh           exitText;
    public tk2dUIItem             acceptExitButton;
    public tk2dUIItem             cancelExitButton;
}
