/*
 * Shows a modal shop over the items in vendingMachine.vr. OpenShop fills the slot labels, resets
 * the selection and blocks the game loop. After a 0.7 s delay, Update reads title-screen keys to
 * move the selection with wraparound, to buy or to close. The list index current goes through
 * ResolveIndex into currentIndexVRI, which CurrentVRI, DisplayVRI and BuyItem all read. canBuy is
 * worked out each time an item is shown, and a successful buy closes the shop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using InControl;

public class VendingMachineUI : MonoBehaviour
{

	public tk2dTextMesh itemNameLabel;
	public tk2dTextMesh itemDescriptionLabel;
	public tk2dTextMesh playerCash;
	public tk2dTextMesh costLabel;

	public List<tk2dUIItem> items;
	public List<tk2dTextMesh> itemNames;

	public VendingMachine vendingMachine;

	public GameObject selector;

	public VendRequestItem CurrentVRI
	{
		get
		{
			return vendingMachine.vr.items [currentIndexVRI];
		}
		set
		{
			vendingMachine.vr.items [currentIndexVRI] = value;
		}
	}

	public float cash
	{
		get
		{
			return StateDispatcher.playerUpgradeProvider.attributeProvider.Cash;
		}
	}

	public PlayerActions playerActions
	{
		get
		{
			return StateDispatcher.gameLoop.playerController.playerActions;
		}
	}

	int current = 0;
	int currentIndexVRI = 0;

	/// <summary>
	/// BuyItem trusts this flag and does not check cash again, so DisplayVRI must run before a buy.
	/// </summary>
	bool canBuy = false;

	float timer;

	TitleScreenKeyActions titleScreenKeys;

	VirtualController virtualController;

	// Found on the first activation: OpenShop runs before Start does.
	void Awake()
	{
		virtualController = FindObjectOfType<VirtualController> ();
	}

	void Start()
	{
		canBuy = false;
		current = 0;
		ResolveIndex ();

		titleScreenKeys = TitleScreenKeyActions.CreateWithDefaultBindings ();
	}

	public void CloseShop()
	{
		gameObject.SetActive (false);					
		// This releases the game-loop block that OpenShop sets.
		StateDispatcher.gameLoop.blockUpdate = false;
	}

	public void OpenShop()
	{

		// The "0000" format pads cash, for example 57 shows as "0057".
		playerCash.text = "cash: " + StateDispatcher.playerUpgradeProvider.attributeProvider.Cash.ToString ("0000");

		for (int i = 0; i < items.Count; i++) {

			items [i].gameObject.SetActive (false);	
		}

		// Slots match vr.items by index, so items and itemNames need at least as many entries as
		// vr.items.
		for (int i = 0; i < vendingMachine.vr.items.Count; i++) {

			items [i].gameObject.SetActive (true);		

			if (!vendingMachine.vr.items [i].bought) {

				itemNames [i].text = vendingMachine.vr.items [i].name;

			} else {

				itemNames [i].text = "SOLD OUT";
			}
		}

		current = 0;
		ResolveIndex ();

		StateDispatcher.gameLoop.playerController.ToGroundState ();
		StateDispatcher.gameLoop.blockUpdate = true;

		virtualController.UseNormalUpdate ();

		StateDispatcher.audioManager.PlayOneShot ("VendingMachine");

		// Resetting timer makes Update ignore all input for the first 0.7 s after each opening.
		timer = 0f;

	}

	void Update()
	{
		timer += Time.deltaTime;

		if (timer > 0.7f) {

			if (titleScreenKeys.Up.WasPressed) {

				current -= 1;

				// Wraparound example: with 3 items, Up from 0 selects 2 and Down from 2 selects 0.
				if (current < 0) {

					current = vendingMachine.vr.items.Count - 1;
				}

				StateDispatcher.audioManager.PlayOneShot ("MoveInVend");
				ResolveIndex ();

			} else if (titleScreenKeys.Down.WasPressed) {

				current += 1;

				if (current > vendingMachine.vr.items.Count - 1) {

					current = 0;
				}

				StateDispatcher.audioManager.PlayOneShot ("MoveInVend");

				ResolveIndex ();

			}


			// As wired, Back buys and Accept leaves the shop.
			if (titleScreenKeys.Back.WasPressed) {

				BuyItem ();

			} else if(titleScreenKeys.Accept.WasPressed) {
			
				StateDispatcher.audioManager.PlayOneShot ("ExitVendingMachine");

				CloseShop ();
					
			}
		}

	}

	public void ResolveIndex()
	{
		// Only values 0 to 2 change the shown item; for any other value, currentIndexVRI and the
		// display stay as they were.
		switch (current) {

		case 0:

			FirstItemSelected ();

			break;

		case 1:

			SecondItemSelected ();

			break;

		case 2:

			ThirdItemSelected ();

			break;
		}

	}

	public void NoItemSelected()
	{
		itemNameLabel.text = string.Empty;
		itemDescriptionLabel.text = "tap an item to view";
		costLabel.text = string.Empty;
	}

	public void FirstItemSelected()
	{
		currentIndexVRI = 0;
		DisplayVRI(CurrentVRI);
	}

	public void SecondItemSelected()
	{
		currentIndexVRI = 1;
		DisplayVRI(CurrentVRI);
	}

	public void ThirdItemSelected()
	{
		currentIndexVRI = 2;
		DisplayVRI(CurrentVRI);
	}
		
	public void DisplayVRI(VendRequestItem vri)
	{

		Vector3 pos = items [currentIndexVRI].transform.position;
		// The selector follows the slot vertically but keeps its own x.
		pos.x = selector.transform.position.x;
		selector.transform.position = pos; 



		if (!vri.bought) {

			itemDescriptionLabel.text = vri.description;
			// The "000" format shows a cost of 5 as "005".
			costLabel.text = "price: " + vri.cost.ToString("000");

			// The comparison includes equality, so cash 40 is enough for a cost of 40.
			if (cash >= CurrentVRI.cost) {

				canBuy = true;

			} else {

				canBuy = false;
			}


		} else {

			itemNames[currentIndexVRI].text = "SOLD OUT";
			itemDescriptionLabel.text = string.Empty;
			costLabel.text = "price:";

			canBuy = false;
		}


	}

	public void BuyItem()
	{
		if (canBuy) {

			StateDispatcher.audioManager.PlayOneShot ("BUy");

			// The purchase callback runs before BuyThis, and the cash label is read again only
			// after both.
			CurrentVRI.purchaseCallback.Invoke (CurrentVRI);
			CurrentVRI.BuyThis ();

			DisplayVRI (CurrentVRI);
			playerCash.text = "cash: " + StateDispatcher.playerUpgradeProvider.attributeProvider.Cash.ToString ("0000");
			itemNames[currentIndexVRI].text = "SOLD OUT";
			// A successful buy closes the shop, so each opening allows one purchase; when canBuy
			// is false the press does nothing and plays no sound.
			CloseShop ();
		}
	}


}
