/*
 * Serializable holder of one modal's references: its data, a description, three buttons and a cost
 * text.
 */
using System;

[Serializable]
public class MissingMacGuffinModalDefinition 
{
	public ModalData modalData;
	public MacGuffinDescriptionData macGuffin;
	public tk2dUIItem buttonCancel;
	public UIButtonHelper buttonHardCurrency;
	public UIButtonHelper buttonUnlock;
	public tk2dTextMesh unlockCost;
}
