/// <summary>
/// Shop entries indexed by their id field and fetched one at a time by id.
/// </summary>
public class ConfigShop : SGConfigDataTable<ConfigShopRecord>
{
    protected override void RebuildIndex()
    {
        this.RebuildIndexByField<int>("id");
    }

    public ConfigShopRecord GetConfigByID(int id)
    {
        return this.GetRecordByIndex<int>("id", id);
    }
}
