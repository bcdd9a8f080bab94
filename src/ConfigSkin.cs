using System.Collections.Generic;

public class ConfigSkinRecord
{
    public int id;
    public int groupSkinID;
    public string skinName;
    public string skinIcon;
    public string skinBody;
    // Client state, set from the player's profile (owned skins), not read from the data file.
    public bool isOwned;
}

/// <summary>
/// Skins of every car. A car's skins share its groupSkinID; the first skin of a group is the
/// car's default skin.
/// </summary>
public class ConfigSkin : SGConfigDataTable<ConfigSkinRecord>
{
    private Dictionary<int, List<ConfigSkinRecord>> skinsByGroup = new Dictionary<int, List<ConfigSkinRecord>>();

    protected override void RebuildIndex()
    {
        RebuildSkinID();
        RebuildSkinGroupID();
    }

    public void RebuildSkinID()
    {
        this.RebuildIndexByField<int>("id");
    }

    public void RebuildSkinGroupID()
    {
        skinsByGroup.Clear();
        for (int i = 0; i < Records.Count; i++)
        {
            List<ConfigSkinRecord> group;
            if (!skinsByGroup.TryGetValue(Records[i].groupSkinID, out group))
            {
                group = new List<ConfigSkinRecord>();
                skinsByGroup.Add(Records[i].groupSkinID, group);
            }
            group.Add(Records[i]);
        }
    }

    public ConfigSkinRecord GetSkinByID(int id)
    {
        return this.GetRecordByIndex<int>("id", id);
    }

    // A new list each call: callers keep and clear the list they get.
    public List<ConfigSkinRecord> GetSkinsByGroup(int groupSkinID)
    {
        List<ConfigSkinRecord> group;
        if (skinsByGroup.TryGetValue(groupSkinID, out group))
        {
            return new List<ConfigSkinRecord>(group);
        }
        return new List<ConfigSkinRecord>();
    }
}
