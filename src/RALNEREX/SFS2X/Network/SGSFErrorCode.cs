/*
 * Error codes in the header of a server reply. SUCCESS and NONE are the same value: no error.
 */
namespace RALNEREX.SFS2X.Network
{
    public enum SGSFErrorCode
    {
        SUCCESS = 0,
        NONE = 0,
        FAILED = 1,
        NOT_ENOUGH_GEM = 2,
        NOT_ENOUGH_SCRAP = 3,
        NOT_ENOUGH_COIN = 4
    }
}
