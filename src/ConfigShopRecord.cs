/// <summary>
/// Cube prices: one common or rare cube, and buyLootCommonMax cubes at once.
/// </summary>
public class ConfigShopRecord
{
    public int id;
    public int costBuyLootCommon;
    public int costBuyLootCommonMax;
    public int costBuyLootRare;
    public int costBuyLootRareMax;
    public int buyLootCommonMax;
}
