/*
 * Holds the local player's account state and fills it from the login reply. SetUserDataFromLogin
 * copies the scalar values into Property and then rebuilds each collection from its array in the
 * payload. Inventory chips have to be loaded before car chips, because AddEquippedChips reads each
 * equipped chip's level from InventoryChip.listChips. ClearAllData replaces every sub-model with a
 * new instance, and the constructor calls it so that no collection is null before login.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;

/// <summary>
/// The logged-in local player: the account data that the login response brings (SetUserDataFromLogin)
/// and that ClearAllData wipes on logout.
/// </summary>
public class PlayerMeModel : PlayerModel
{
    public byte SlotId { get; set; }

    public PlayerPropertyModel Property { get; private set; }

    public CarChipModel CarChip { get; private set; }

    public InventoryChipModel InventoryChip { get; private set; }

    /// <summary>
    /// Skill page id -> learned skills as "id:level-id:level-...".
    /// </summary>
    public Dictionary<int, string> ListPlayerSkills { get; private set; }

    public List<int> ListOwnedSkins { get; private set; }

    public PlayerMeModel(string userId, string nickname, string fbId, uint unetId)
        : base(userId, nickname, fbId, unetId, null)
    {
        // A null pNet was passed to the base constructor, so Team reads the stored team field,
        // which ClearAllData sets to 0.
        ClearAllData();
    }

    public void SetUserDataFromLogin(ISFSObject userData, object other)
    {
        UnetId = (uint)userData.GetInt("unetId");
        // Coin, Gem, Level, Exp, LootCommon and LootRare raise their change events here one after
        // another. Scrap, LootLevelUp and RewardDailyLogin raise no event.
        Property.Coin = userData.GetInt("coin");
        Property.Gem = userData.GetInt("gem");
        Property.Scrap = userData.GetInt("scrap");
        Property.Level = userData.GetInt("level");
        Property.Exp = userData.GetInt("exp");
        Property.LootCommon = userData.GetInt("lootCommon");
        Property.LootRare = userData.GetInt("lootRare");
        Property.LootLevelUp = userData.GetInt("lootLevelUp");
        Property.RewardDailyLogin = userData.GetBool("rewardDailyLogin");
        selectedTableSkill = userData.GetInt("selectedTableSkill");

        // The dictionary is cleared rather than replaced, so any reference held to it stays valid.
        // If two pages share a tableID, the later page wins.
        ListPlayerSkills.Clear();
        ISFSArray skillPages = userData.GetSFSArray("skillPages");
        for (int i = 0; i < skillPages.Size(); i++)
        {
            ISFSObject page = skillPages.GetSFSObject(i);
            ListPlayerSkills[page.GetInt("tableID")] = page.GetUtfString("skills");
        }

        // This loop must run before the carChip loop, because AddEquippedChips looks up levels in
        // listChips.
        InventoryChip.listChips.Clear();
        ISFSArray inventoryChip = userData.GetSFSArray("inventoryChip");
        for (int i = 0; i < inventoryChip.Size(); i++)
        {
            ISFSObject chip = inventoryChip.GetSFSObject(i);
            InventoryChip.listChips[chip.GetInt("chipID")] = chip.GetInt("level");
        }

        CarChip.listCarChip.Clear();
        ISFSArray carChip = userData.GetSFSArray("carChip");
        for (int i = 0; i < carChip.Size(); i++)
        {
            ISFSObject car = carChip.GetSFSObject(i);
            CarChipDetail detail = new CarChipDetail();
            AddEquippedChips(detail.dictBodyChip, car.GetSFSArray("body"));
            AddEquippedChips(detail.dictWeaponChip, car.GetSFSArray("weapon"));
            AddEquippedChips(detail.dictSpecificChip, car.GetSFSArray("special"));
            // If the same carID appears twice, the later entry replaces the earlier one.
            CarChip.listCarChip[car.GetInt("carID")] = detail;
        }

        ListOwnedSkins.Clear();
        ISFSArray ownedSkins = userData.GetSFSArray("ownedSkins");
        for (int i = 0; i < ownedSkins.Size(); i++)
        {
            ListOwnedSkins.Add(ownedSkins.GetInt(i));
        }
    }

    /// <summary>
    /// Equipped chip ids -> their level in the inventory.
    /// </summary>
    private void AddEquippedChips(Dictionary<int, int> dict, ISFSArray chipIds)
    {
        for (int i = 0; i < chipIds.Size(); i++)
        {
            int chipID = chipIds.GetInt(i);
            int level;
            // When the chip is not in the inventory, TryGetValue leaves level at 0. For example,
            // body [12, 40] with inventory {12:3} gives {12:3, 40:0}.
            InventoryChip.listChips.TryGetValue(chipID, out level);
            dict[chipID] = level;
        }
    }

    public void ClearAllData()
    {
        // Handlers subscribed to the old Property's events stay on the old object and do not see
        // values set on the new one.
        Property = new PlayerPropertyModel();
        CarChip = new CarChipModel();
        InventoryChip = new InventoryChipModel();
        ListPlayerSkills = new Dictionary<int, string>();
        ListOwnedSkins = new List<int>();
        selectedTableSkill = 0;
        SlotId = 0;
        Team = 0;
        pNet = null;
    }
}
