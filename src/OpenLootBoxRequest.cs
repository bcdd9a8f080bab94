/*
 * Builds the open-loot-box request, whose body carries a single argument: the chosen LootBoxType
 * written as its integer value.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
/// <summary>
/// Request protocol for open loot box
/// </summary>
public class OpenLootBoxRequest : SGSFBaseRequest
{
    public LootBoxType lootBoxType;
    public OpenLootBoxRequest(LootBoxType _lootBoxType) : base(SGSFRequestType.OPEN_LOOT_BOX)
    {
        lootBoxType = _lootBoxType;
    }

    public override void Write(ISFSArray body)
    {
        body.AddInt((int)lootBoxType);
    }
}
