/*
 * Closes the ModalData on the same GameObject when the assigned close button is clicked,
 * subscribing in RegisterDataEvents and unsubscribing before the base class does.
 */
using UnityEngine;

[RequireComponent(typeof(ModalData))]
public class SystemCloseModal : BaseSystem {
	public tk2dUIItem buttonClose;
	protected ModalData modalData;
	protected override void Awake() {
		base.Awake();
		modalData = GetComponent<ModalData>();
	}
	
	protected override void RegisterDataEvents() {
		base.RegisterDataEvents();
		buttonClose.OnClick += OnCloseButtonClick;
	}
	
	protected override void UnregisterDataEvents() {
		buttonClose.OnClick -= OnCloseButtonClick;
		base.UnregisterDataEvents();
	}
	
	private void OnCloseButtonClick() {
		modalData.CloseModal();
	}
}
