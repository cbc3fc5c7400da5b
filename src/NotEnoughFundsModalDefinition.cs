/*
 * Holds one modal's data, three buttons and a cost text as serializable fields, with no logic.
 */
using System;

[Serializable]
public class NotEnoughFundsModalDefinition 
{
	public ModalData modalData;
	public tk2dUIItem buttonBack;
	public UIButtonHelper buttonSoftCurrency;
	public UIButtonHelper buttonGetMoreCoins;
	public tk2dTextMesh expeditionCost;
}
