// What a recruit (gacha) button costs, as SearchButtonData.gacha_type numbers it: maturity (0) or coins (1).
public enum ITEM_TYPE
{
	MATURITY = 0,
	MONEY = 1,
}
