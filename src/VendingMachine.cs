// The merchant: a body tagged "Merchant" that opens the shop when the player punches it.
using UnityEngine;

/// <summary>
/// Its stock (vr) is drawn from VendingProvider on the first conversation and kept, so bought
/// slots stay sold when the shop opens again. The shop screen is the Mobile_VendingMachineUI (or
/// else the VendingMachineUI) under the scene's UIAdapter, inactive until opened; the machine
/// hands itself to the screen, shows it and opens it.
/// </summary>
public class VendingMachine : MonoBehaviour, INonPlayerCharacter
{
	public VendingRequest vr;

	VendingProvider vendingProvider = new VendingProvider();

	public void StartConversation()
	{
		if (vr.items == null) {
			vr = vendingProvider.GetVendingRequest();
		}

		Mobile_VendingMachineUI mobileShop = StateDispatcher.uiAdapter.GetComponentInChildren<Mobile_VendingMachineUI>(true);
		if (mobileShop != null) {
			mobileShop.vendingMachine = this;
			mobileShop.gameObject.SetActive(true);
			mobileShop.OpenShop();
			return;
		}

		VendingMachineUI shop = StateDispatcher.uiAdapter.GetComponentInChildren<VendingMachineUI>(true);
		shop.vendingMachine = this;
		shop.gameObject.SetActive(true);
		shop.OpenShop();
	}
}
