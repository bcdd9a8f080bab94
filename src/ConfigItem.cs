/*
 * Item table indexed by its id field, with a single lookup by id; the constructor adds no setup of
 * its own.
 */
using UnityEngine;

public class ConfigItem : SGConfigDataTable<ConfigItemRecord>
{
    public ConfigItem()
    {

    }

    protected override void RebuildIndex()
    {
        this.RebuildIndexByField<int>("id");
    }

    public ConfigItemRecord GetItemById(int _id)
    {
        return this.GetRecordByIndex<int>("id", _id);
    }
}
