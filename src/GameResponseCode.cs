/// <summary>
/// "code" of the server's refusals in a custom room (0 = ok).
/// </summary>
public enum GameResponseCode
{
    RESPONSE_SOMETHING_WRONG_POPUP = 1,
    RESPONSE_NOT_ENOUGH_PLAYER = 2,
    RESPONSE_TWO_TEAM_ISNT_BALANCE = 3,
    RESPONSE_USER_HAS_ALREADY_SIT = 4,
    RESPONSE_TWO_TEAM_ISNT_SAME_SIZE = 5
}
