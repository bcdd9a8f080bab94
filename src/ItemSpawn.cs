/// <summary>
/// A live pickup of a match, kept by MainGameObserver: the item's network id and its BaseItem.
/// </summary>
public class ItemSpawn
{
    public uint uid;
    public BaseItem item;

    public ItemSpawn(uint uid, BaseItem item)
    {
        this.uid = uid;
        this.item = item;
    }
}
