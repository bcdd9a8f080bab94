/// <summary>
/// One chip attribute: name is a ChipAttribute name; pros and cons are format strings ({0} = value)
/// for a positive and a negative value.
/// </summary>
public class ConfigChipAttributeRecord
{
    public int id;
    public string name;
    public string pros;
    public string cons;
}
