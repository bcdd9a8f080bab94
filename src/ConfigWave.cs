/// <summary>
/// Per-wave settings: enemy count, hPercent and damage percentages, and flags for drifting and
/// special skills, indexed by wave number.
/// </summary>
public class ConfigWaveRecord
{
	public int    wave;
	public int    numEnemies;
	public float  hPercent;
	public float  damagePercent;
	public bool   canDrift;
	public bool   canUseSpecialSkill;
}

public class ConfigWave : SGConfigDataTable<ConfigWaveRecord>
{
    protected override void RebuildIndex()
    {
        this.RebuildIndexByField<int>("wave");
    }

    public ConfigWaveRecord GetWave(int wave)
    {
        return this.GetRecordByIndex<int>("wave", wave);
    }
}
