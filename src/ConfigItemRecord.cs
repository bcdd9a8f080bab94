/// <summary>
/// One pickup item: weapon items name their gun (ConfigGun name) in gunPrefab; support items restore
/// HP or raise damage for a duration. itemPrefab is the item's prefab under Prefabs/Items.
/// </summary>
public class ConfigItemRecord
{
    public int id;
    public string itemPrefab;
    public string gunPrefab;
    public int amount;
    public int hpRestore;
    public float highDamage;
    public float duration;
}
