/// <summary>
/// One car of the garage: names, icons, prefab names, class, skin group, stat bars and the texts
/// of its special and passive skills. carPosition is "x;y;z" in the garage.
/// </summary>
public class ConfigCharacterRecord
{
    public int id;
    public string carName;
    public string characterName;
    public string carIcon;
    public string characterIcon;
    public string carGaragePrefab;
    public string carPlayerPrefab;
    public string carPosition;
    public string charClass;
    public int groupSkinID;
    public int armor;
    public int handling;
    public int speed;
    public int specialPowers;
    public string specialSkillName;
    public string specialSkillIcon;
    public string specialSkillDesc;
    public string passiveSkillName;
    public string passiveSkillIcon;
    public string passiveSkillDesc;
}
