/// <summary>
/// Distinct integer codes, 0 to 9, that tell back-navigation handling which menu or room context it
/// is in.
/// </summary>
public class BackButton
{
    public const int Menu = 0;
    public const int ExitOffline = 1;
    public const int CustomRoom = 2;
    public const int PlayMode = 3;
    public const int LobbyRoom = 4;
    public const int MenuUI = 5;
    public const int ExitInfoUI = 6;
    public const int PrepareBattle = 7;
    public const int Inventory = 8;
    public const int ChipMenu = 9;
}
