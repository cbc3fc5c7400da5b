/*
 * Serializable group of restart modal references: gem cost text, accept, cancel and more-gems
 * buttons, and the gem total.
 */
using UnityEngine;

[System.Serializable]
public class RestartModalControls
{
    public ModalData                modal;
    public tk2dTextMesh             gemCostLabel;
    public tk2dUIItem               acceptRestartButton;
    public tk2dUIItem               cancelRestartButton;
    public tk2dUIItem               moreGemsButton;
    public UIButtonHelper           totalGemsLabel;
}
