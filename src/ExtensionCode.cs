/// <summary>
/// "code" of the server's reply to a quick play request.
/// </summary>
public enum ExtensionCode
{
    JOIN_EXIST_ROOM = 1,
    JOIN_WAITING_ROOM = 2,
    CREATE_WAITING_ROOM = 3
}
