/// <summary>
/// Unity layer indices, which must match the project's layer settings; use 1 &lt;&lt; layer for
/// masks.
/// </summary>
public class GameLayer
{
    public const int CarCollision = 15;
    public const int Map = 18;
}
