/// <summary>
/// Car sound settings indexed and fetched by their idCar field, one lookup per car id.
/// </summary>
public class ConfigCarSound : SGConfigDataTable<ConfigCarSoundRecord>
{
    protected override void RebuildIndex()
    {
        this.RebuildIndexByField<int>("idCar");
    }

    public ConfigCarSoundRecord GetCarSoundByID(int id)
    {
        return GetRecordByIndex<int>("idCar", id);
    }
}
