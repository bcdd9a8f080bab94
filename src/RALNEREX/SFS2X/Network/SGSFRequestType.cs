/*
 * Request types sent in the "$H" header; the reply carries the same number as its SGSFResponseType.
 */
namespace RALNEREX.SFS2X.Network
{
    public enum SGSFRequestType
    {
        LOGIN_VIA_GUESS = 1,
        LEARN_SKILL = 2,
        RESET_SKILL = 3,
        BUY_SKILL_PAGE = 4,
        OPEN_LOOT_BOX = 5,
        BUY_LOOT_BOX = 6,
        EQUIP_CHIP = 7,
        UPGRADE_CHIP = 8,
        BREAK_CHIP = 9,
        UNLOCK_SKIN = 10
    }
}
