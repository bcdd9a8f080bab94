/*
 * Shows loot cube prices from shop config record 1 and buys cubes for gems through a server
 * request. Start must run before any buy call, because it loads the shop record that BuyLootBox
 * reads. After a successful purchase, the local gem and cube counts are adjusted and
 * OpenCubeUI.OpenCube is raised for the bought type.
 */
using UnityEngine;
using UnityEngine.UI;
using RALNEREX.SFS2X.Network;

public class ShopCubeUI : MonoBehaviour {
	public Text TextClasscicCubePrice1;
	public Text TextClasscicCubePrice5;
	public Text TextPremiumCubePrice1;
	public Text TextPremiumCubePrice5;

	private ConfigShopRecord shop;
	void Start()
	{
		shop = SGConfigManager.configShop.GetConfigByID(1);
		TextClasscicCubePrice1.text = "" + shop.costBuyLootCommon;
		// The bulk price is the max cost minus a tenth, using integer division: a max cost of 95
		// gives a discount of 9 and shows 86.
		int discount = shop.costBuyLootCommonMax / 10;
		TextClasscicCubePrice5.text = "" + (shop.costBuyLootCommonMax - discount);
		TextPremiumCubePrice1.text = "" + shop.costBuyLootRare;
		discount = shop.costBuyLootRareMax / 10;
		TextPremiumCubePrice5.text = "" + (shop.costBuyLootRareMax - discount);
    }

	public void BuyClassicCube(bool isMax)
	{
		int amount = 1;
        if (isMax)
			amount = shop.buyLootCommonMax;
        BuyLootBox(LootBoxType.COMMON, amount);
	}
	public void BuyPremiumCube(bool isMax)
	{
        int amount = 1;
        if (isMax)
            amount = shop.buyLootCommonMax;
        BuyLootBox(LootBoxType.RARE, amount);
    }

	void BuyLootBox(LootBoxType lootBoxType, int amount)
	{
		if (lootBoxType == LootBoxType.NONE)
			return;
		int maxPrice = lootBoxType == LootBoxType.COMMON ? shop.costBuyLootCommonMax : shop.costBuyLootRareMax;
		// The price is computed before the request so the callback can subtract it; any amount
		// other than 1 uses the discounted bulk price that Start shows.
		int price = amount == 1 ? (lootBoxType == LootBoxType.COMMON ? shop.costBuyLootCommon : shop.costBuyLootRare) : maxPrice - maxPrice / 10;
		OverloadSFS.Instance.Request<BuyLootBoxResponse>(new BuyLootBoxRequest(lootBoxType, amount), (res, state, unit) => {
			// Only a completed request is handled; any other state does nothing and shows no
			// message.
			if (state == SGSFRequestUnit.State.Completed)
			{
				if (res.ErrorCode == SGSFErrorCode.NONE)
				{
					// The server took the price shown and added the cubes.
					PlayerPropertyModel property = Singleton<SGPlayersManager>.Instance.PlayerMe.Property;
					property.Gem -= price;
					if (lootBoxType == LootBoxType.COMMON) property.LootCommon += amount;
					else property.LootRare += amount;
					// Hides the garage UI first; raising OpenCube is skipped when no OpenCubeUI
					// has subscribed.
					ManualSingletonMono<GarageSceneController>.Instance.SetActiveGarageUI(false);
					if (OpenCubeUI.OpenCube != null)
						OpenCubeUI.OpenCube(lootBoxType);
				}
				else if (res.ErrorCode == SGSFErrorCode.NOT_ENOUGH_GEM)
				{
					UIManager.ShowMessage("Not enough gem!");
				}
				else
				{
					UIManager.ShowMessage("Network error! Error code: " + res.ErrorCode);
				}
			}
		});
	}
}
