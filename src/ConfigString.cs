/*
 * Text entries keyed by a string id; lookup returns the whole entry, whose String field holds the
 * text, and the full list is also exposed.
 */
using System.Collections.Generic;

public class ConfigStringItem
{
	public string id;
	public string String;
}

public class ConfigString : SGConfigDataTable<ConfigStringItem>
{
    protected override void RebuildIndex()
    {
        this.RebuildIndexByField<string>("id");
    }

    public ConfigStringItem GetStringItem(string ID)
    {
        return this.GetRecordByIndex<string>("id", ID);
    }

    public List<ConfigStringItem> GetAllStringItem()
    {
        return Records;
    }
}
