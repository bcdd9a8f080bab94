/*
 * Names of the PathologicalGames spawn pools; each scene that spawns from a pool holds a SpawnPool
 * of the same name.
 */
public static class DefinedPoolName
{
    public const string COLLIDE_HIT = "CollideHit";
    public const string EFFECTS = "Effects";
    public const string GET_ITEM_FX = "GetItemFx";
    public const string ITEM = "Item";
    public const string PROJECTILES = "Projectiles";
}
