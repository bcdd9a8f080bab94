/*
 * Owner of the game's data tables and of the runtime property arrays.
 * The tables are static: the first touch of SGConfigManager creates each one and loads it from
 * Resources "Config/<field name>". Instance carries the property arrays that the match server fills
 * from the game server's getConfigs reply (SFSUnetConnector); the player code fills the special
 * skill and stat arrays from the tables when they are still null.
 */
public class SGConfigManager
{
    /// <summary>
    /// Each table's field name is appended to this prefix to form its Resources path, for example
    /// "Config/configGun".
    /// </summary>
    private const string CONFIG_PATH = "Config/";

    /// <summary>
    /// Static field initializers run before the static constructor body, so Instance exists while
    /// every table field is still null.
    /// </summary>
    public static SGConfigManager Instance = new SGConfigManager();

    /// <summary>
    /// Each table is loaded once in the static constructor. A missing file leaves the table empty
    /// with isLoaded false, not null.
    /// </summary>
    public static ConfigCharacter configCharacter;
    public static ConfigChip configChipCommon;
    public static ConfigChip configChipRare;
    public static ConfigChip configChipEpic;
    public static ConfigChipAttribute configChipAttribute;
    public static ConfigUpgradeChip configUpgradeChip;
    public static ConfigBreakChip configBreakChip;
    public static ConfigEffect configEffect;
    public static ConfigGun configGun;
    public static ConfigItem configItem;
    public static ConfigLevel configLevel;
    public static ConfigMap configMaps;
    public static ConfigPlayerSkill configPlayerSkill;
    public static ConfigShop configShop;
    public static ConfigSkin configSkin;
    public static ConfigSpecialSkill configSpecialSkill;
    public static ConfigStats configStats;
    public static ConfigString configString;
    public static ConfigSupportSkill configSupportSkill;
    public static ConfigTip configTip;
    public static ConfigWave configWave;
    public static ConfigDailyLogin configDailyLogin;
    public static ConfigCarSound configCarSound;

    /// <summary>
    /// These stay null until the match server or the player code fills them.
    /// </summary>
    public GunProperties[] gunProps;
    public StatProperties[] statProps;
    public ItemProperties[] itemProps;
    public SpecialSkillProperties[] specialSkillProps;
    public PlayerSkillProperties[] playerSkillProps;
    /// <summary>
    /// This field is an instance field that the static constructor does not load.
    /// </summary>
    public ConfigCapturePoint configCapturePoint;

    /// <summary>
    /// This runs once, before the first use of any SGConfigManager member. An exception from any
    /// load escapes as a TypeInitializationException, and every later use of the type fails.
    /// </summary>
    static SGConfigManager()
    {
        configCharacter = Load(new ConfigCharacter(), "configCharacter");
        // Three chip tables share the ConfigChip class but each loads its own file.
        configChipCommon = Load(new ConfigChip(), "configChipCommon");
        configChipRare = Load(new ConfigChip(), "configChipRare");
        configChipEpic = Load(new ConfigChip(), "configChipEpic");
        configChipAttribute = Load(new ConfigChipAttribute(), "configChipAttribute");
        configUpgradeChip = Load(new ConfigUpgradeChip(), "configUpgradeChip");
        configBreakChip = Load(new ConfigBreakChip(), "configBreakChip");
        configEffect = Load(new ConfigEffect(), "configEffect");
        configGun = Load(new ConfigGun(), "configGun");
        configItem = Load(new ConfigItem(), "configItem");
        configLevel = Load(new ConfigLevel(), "configLevel");
        configMaps = Load(new ConfigMap(), "configMaps");
        configPlayerSkill = Load(new ConfigPlayerSkill(), "configPlayerSkill");
        configShop = Load(new ConfigShop(), "configShop");
        configSkin = Load(new ConfigSkin(), "configSkin");
        configSpecialSkill = Load(new ConfigSpecialSkill(), "configSpecialSkill");
        configStats = Load(new ConfigStats(), "configStats");
        configString = Load(new ConfigString(), "configString");
        configSupportSkill = Load(new ConfigSupportSkill(), "configSupportSkill");
        configTip = Load(new ConfigTip(), "configTip");
        configWave = Load(new ConfigWave(), "configWave");
        configDailyLogin = Load(new ConfigDailyLogin(), "configDailyLogin");
        configCarSound = Load(new ConfigCarSound(), "configCarSound");
    }

    /// <summary>
    /// Returns the same table it was given, so each field is loaded and assigned in a single
    /// statement.
    /// </summary>
    private static T Load<T>(T table, string name) where T : ISGConfigDataTable
    {
        table.LoadFromAssetPath(CONFIG_PATH + name);
        return table;
    }
}
