/*
 * Runs the loot cube opening screen. OnOpenCube resets the panel, shows the cube model for the
 * type and, after a short delay, asks the server to open one cube. The response fills the reward
 * slots and updates the local player's counts, then plays the cube's opened animation. ShowItem,
 * bound to OpenCubeEvents.OnCubeOpened, reveals the slots. CheckRemainBox ends each round by
 * showing Continue while cubes of that type remain, or Close and a buy button when none do, and
 * static actions let ShopCubeUI and other code open cubes or trigger the level-up check here.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OpenCubeUI : MonoBehaviour {
	public ChipListUI ChipInfos;
	public Button ButtonClose;
	public Button ButtonContinue;
	public Button ButtonBuyClassic;
	public Button ButtonBuyPremium;
    public Text TextRemain;
    [Header("Lists")]
	public CubeUI[] ListCubeModel;
	public CubeItemUI[] ListCubeItem;
	public Sprite[] ItemIcons;

	private const int CoinIcon = 0;
	private const int ScrapIcon = 1;

	/// <summary>
	/// Number of rewards in the last successful response; ShowItem activates that many slots from
	/// the start of ListCubeItem.
	/// </summary>
	private int itemCount = 0;
	/// <summary>
	/// Set when any reward is an epic chip; ShowItem then leaves the call to CheckRemainBox to
	/// OnEpicCardOpened.
	/// </summary>
	private bool hasEpic = false;

	/// <summary>
	/// Raised by ShopCubeUI after a successful purchase; it reaches OnOpenCube only while
	/// AddListeners is in effect.
	/// </summary>
	public static Action<LootBoxType> OpenCube;

	private LootBoxType currentOpenBoxType = LootBoxType.NONE;

	public static Action CheckLevelUp;
	/// <summary>
	/// When set, the next level load clears it and offers to open any level-up cubes the player
	/// holds.
	/// </summary>
	public static bool isFromLoginScene=false;
	private void OnLevelWasLoaded()
	{
		// Nothing is set up until the local player exists.
		if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
		{
			Init ();
			// Removing before adding keeps one subscription per handler when levels load
			// repeatedly.
			RemoveListeners(); 
			AddListeners();

			if(isFromLoginScene)
			{
				isFromLoginScene = false;
				int current = GetCurrentOpenBoxTypeRemain(LootBoxType.LEVEL_UP);
				if (current > 0)
				{
                    // Example: with 2 remaining it reads "You got 2 Gift Cubes. Open now!", and OK
                    // starts the level-up opening.
                    UIManager.ShowMessage("You got " + current + " Gift Cube" + (current <= 1 ? string.Empty : "s") + ". Open now!", string.Empty, MessageBox.Buttons.OK, (MessageBox.DialogResult call) =>
                    {
                        isFromLoginScene = false;
                        OnCheckLevelUp();
                        return true;
                    });
				}
            }
        }
	}

	public void Init()
	{
		//reset
		for (int i = 0; i < ListCubeModel.Length; i++)
		{
			if (ListCubeModel[i].gameObject)
			{
				ListCubeModel[i].gameObject.SetActive(false);
			}
		}
		for (int i = 0; i < ListCubeItem.Length; i++)
		{
			if (ListCubeItem[i].gameObject)
			{
                ListCubeItem[i].InitState();
				ListCubeItem[i].gameObject.SetActive(false);
			}
		}
		// The buttons stay hidden until CheckRemainBox picks which ones to show for the round.
		ButtonClose.gameObject.SetActive(false);
		ButtonBuyClassic.gameObject.SetActive(false);
        ButtonBuyPremium.gameObject.SetActive(false);
		ButtonContinue.gameObject.SetActive(false);
		TextRemain.text = string.Empty;
    }

	public void OnDestroy()
	{
		RemoveListeners();
	}

	public void OnCheckLevelUp()
	{
		Debug.Log("OnCheckLevelUp");
		if (GetCurrentOpenBoxTypeRemain(LootBoxType.LEVEL_UP) > 0)
		{
			OnOpenCube(LootBoxType.LEVEL_UP);
			ManualSingletonMono<GarageSceneController>.Instance.OnClickedMenuButtons();
			ManualSingletonMono<GarageSceneController>.Instance.mainGarageUI.transform.parent.parent.gameObject.SetActive(false);
		}
    }

	public void OnEpicCardOpened()
	{
		bool wasEpicCardOpened = false;
		// Calls CheckRemainBox only when no slot has its isEpic flag set; otherwise nothing
		// happens here.
		for (int i = 0; i < ListCubeItem.Length; i++)
		{
			if (ListCubeItem[i].isEpic)
			{
				wasEpicCardOpened = true;
                break;
			}
		}
		if (!wasEpicCardOpened)
			CheckRemainBox();
	}

	public void OnOpenCube(LootBoxType type)
	{
		Init();
		currentOpenBoxType = type;
		// The enum's numeric value indexes ListCubeModel, so the array order must match the
		// LootBoxType values.
		ListCubeModel[(int)type].ActivateCube();
		StartCoroutine(OpenLootBox(type));
    }

	public void AddListeners()
	{
		OpenCube += OnOpenCube;
        OpenCubeEvents.OnCubeOpened += ShowItem;
		CubeItemUI.EpicCardOpened += OnEpicCardOpened;
		CheckLevelUp += OnCheckLevelUp;
    }

	public void RemoveListeners()
	{
        OpenCube -= OnOpenCube;
        OpenCubeEvents.OnCubeOpened -= ShowItem;
		CubeItemUI.EpicCardOpened -= OnEpicCardOpened;
		CheckLevelUp -= OnCheckLevelUp;
	}

	public void ShowItem()
	{
		// Only the first itemCount slots are shown; the rest stay hidden from Init.
		for (int i = 0; i < itemCount; i++)
		{
			ListCubeItem[i].gameObject.SetActive(true);
		}
        if (!hasEpic)
        {
            CheckRemainBox();
        }
    }



	public void CheckRemainBox()
	{
        int remaining = GetCurrentOpenBoxTypeRemain(currentOpenBoxType);
		// Example: 3 remaining Classic cubes reads "3 Classic Cubes left", and 1 reads "1 Classic
		// Cube left".
		TextRemain.text = remaining + " " + GetBoxTypeName(currentOpenBoxType) + " Cube" + (remaining <= 1 ? string.Empty : "s") + " left";
		// Close is hidden for level-up rounds while cubes remain; once none remain, it is shown
		// for every type.
		ButtonClose.gameObject.SetActive(currentOpenBoxType != LootBoxType.LEVEL_UP);
		if (remaining > 0)
		{
			ButtonBuyClassic.gameObject.SetActive(false);
			ButtonBuyPremium.gameObject.SetActive(false);
			ButtonContinue.gameObject.SetActive(true);
		}
		else
		{
			TextRemain.text = string.Empty;
			ButtonClose.gameObject.SetActive(true);
			ButtonContinue.gameObject.SetActive(false);
			// Only Classic and Premium have a buy button, so a finished Gift round shows just
			// Close.
			if(currentOpenBoxType == LootBoxType.RARE)
				ButtonBuyPremium.gameObject.SetActive(true);
			if ( currentOpenBoxType == LootBoxType.COMMON)
				ButtonBuyClassic.gameObject.SetActive(true);
        }
	}

	public string GetBoxTypeName(LootBoxType type)
	{
		switch (type)
		{
		case LootBoxType.COMMON:
			return "Classic";
		case LootBoxType.RARE:
			return "Premium";
		// Any type other than COMMON and RARE, such as LEVEL_UP or NONE, is named Gift.
		default:
			return "Gift";
		}
	}

	public int GetCurrentOpenBoxTypeRemain(LootBoxType type)
	{
		switch (type)
		{
		case LootBoxType.COMMON:
			return Singleton<SGPlayersManager>.Instance.PlayerMe.Property.LootCommon;
		case LootBoxType.RARE:
			return Singleton<SGPlayersManager>.Instance.PlayerMe.Property.LootRare;
		// Any other type, NONE included, reads the level-up count.
		default:
			return Singleton<SGPlayersManager>.Instance.PlayerMe.Property.LootLevelUp;
		}
	}

	public void ContinueOpenCube()
	{
		// Reopens the same type; the previous successful response has already lowered the
		// remaining count.
		OnOpenCube(currentOpenBoxType);
	}

	IEnumerator OpenLootBox(LootBoxType lootBoxType)
	{
		yield return new WaitForSeconds(0.5f);
		OverloadSFS.Instance.Request<OpenLootBoxResponse>(new OpenLootBoxRequest(lootBoxType), (res, state, unit) => {
			if (state == SGSFRequestUnit.State.Completed)
			{
				if (res.ErrorCode == SGSFErrorCode.NONE)
				{
					hasEpic = false;
					// Slot i shows reward i, so ListCubeItem needs at least as many slots as the
					// server sends rewards.
					itemCount = res.arrReward.Size();
					// The server took one cube and added the rewards.
					PlayerMeModel me = Singleton<SGPlayersManager>.Instance.PlayerMe;
					if (lootBoxType == LootBoxType.COMMON) me.Property.LootCommon--;
					else if (lootBoxType == LootBoxType.RARE) me.Property.LootRare--;
					else me.Property.LootLevelUp--;
					for (int i = 0; i < res.arrReward.Size(); i++)
					{
						ISFSObject reward = res.arrReward.GetSFSObject(i);
						// A reward with none of the three keys leaves its slot as Init reset it,
						// yet ShowItem still activates it.
						if (reward.ContainsKey("coin"))
						{
							var Item = ListCubeItem[i];
							Item.InitState();
							Item.SetInfo("Coins", string.Empty + reward.GetInt("coin"), ItemIcons[CoinIcon]);
							me.Property.Coin += reward.GetInt("coin");
							Item.SetRarityColor(ChipRarity.Common);
						}
						else if (reward.ContainsKey("newChip"))
						{
							var Item = ListCubeItem[i];
							Item.InitState();
							ConfigChipRecord chipRecord = new ConfigChipRecord();
							ConfigChipRecord chip = chipRecord.GetChipRecordByID(reward.GetInt("newChip"));
							// Marks the chip as owned in the local inventory, keyed by the chip
							// id.
							me.InventoryChip.listChips[chip.id] = 1;
                            Item.SetInfo("Chip", chip.name, ChipInfos.GetIconByTypeAndRarity(chip.type,chip.rarity));
							Item.SetRarityColor(chip.rarity);
							if (chip.rarity == ChipRarity.Epic)
							{
								hasEpic = true;
							}
						}
						else if (reward.ContainsKey("scrapConverted"))
						{
							var Item = ListCubeItem[i];
							Item.InitState();
							// A converted chip is shown with its scrap value, and that scrap is
							// added to the local balance.
							ISFSObject convert = reward.GetSFSObject("scrapConverted");
							int chipId = convert.GetInt("chipConverted");
							int scrapConverted = convert.GetInt("scrapReward");
							ConfigChipRecord chipRecord = new ConfigChipRecord();
							ConfigChipRecord chip = chipRecord.GetChipRecordByID(chipId);
                            Item.SetInfo("Chip", chip.name, ChipInfos.GetIconByTypeAndRarity(chip.type, chip.rarity));
                            Item.SetRarityColor(chip.rarity);
							Item.SetConverted(scrapConverted);
							me.Property.Scrap += scrapConverted;
							if (chip.rarity == ChipRarity.Epic)
							{
								hasEpic = true;
							}
						}
					}
                    // play sfx
                    CustomMusicController.instance.PlaySFX("Audio/UI_sfx/sfx_overload_open_cube",0.5f,CustomMusicController.VOLUME_SFX);
                    // The slots stay hidden until ShowItem runs.
                    ListCubeModel[(int)lootBoxType].OpenedAnim();
				}
				else
				{
					// Counts are left unchanged on failure, and CheckRemainBox restores the
					// buttons that Init hid.
					UIManager.ShowMessage("Network error! Error code: " + res.ErrorCode);
					CheckRemainBox();
				}
			}
			else
			{
				UIManager.ShowMessage("Network error!");
				CheckRemainBox();
			}
		});
	}
}
