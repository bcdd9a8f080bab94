/*
 * Builds the buy-loot-box request: the constructor sets the request type and the two values, and
 * Write adds them to the body in that order.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
/// <summary>
/// Request protocol for buy loot box
/// </summary>
public class BuyLootBoxRequest : SGSFBaseRequest
{
    public LootBoxType lootBoxType;
    public int amount;
    public BuyLootBoxRequest(LootBoxType _lootBoxType, int _amount) : base(SGSFRequestType.BUY_LOOT_BOX)
    {
        lootBoxType = _lootBoxType;
        amount = _amount;
    }

    public override void Write(ISFSArray body)
    {
        body.AddInt((int)lootBoxType);
        body.AddInt(amount);
    }
}
