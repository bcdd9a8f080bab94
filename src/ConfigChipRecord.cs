/// <summary>
/// One chip. idAttribute lists ';'-separated ConfigChipAttribute ids; value1..value3 list the
/// matching values at chip level 1..3.
/// </summary>
public class ConfigChipRecord
{
    public int id;
    public string name;
    public int type;
    public int rarity;
    public int requiredLevel;
    public string idAttribute;
    public string value1;
    public string value2;
    public string value3;

    // The id range tells the table: above 300000 epic, above 200000 rare, above 100000 common.
    public ConfigChipRecord GetChipRecordByID(int id)
    {
        if (id > ConfigChip.RANGE_ID_EPIC_CHIP)
        {
            return SGConfigManager.configChipEpic.GetChipByID(id);
        }
        if (id > ConfigChip.RANGE_ID_RARE_CHIP)
        {
            return SGConfigManager.configChipRare.GetChipByID(id);
        }
        if (id > ConfigChip.RANGE_ID_COMMON_CHIP)
        {
            return SGConfigManager.configChipCommon.GetChipByID(id);
        }
        return null;
    }

    public string GetChipValueByLevel(int level)
    {
        if (level >= 3)
        {
            return value3;
        }
        if (level == 2)
        {
            return value2;
        }
        return value1;
    }
}
