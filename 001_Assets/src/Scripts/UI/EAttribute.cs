// The base attributes a card shows; the first five index NvCardProtrait's attribute labels (STR, INT (wiz), DEF,
// RES, DEX), HP follows them in the pets' bonus sums.
public enum EAttribute
{
	eAtt_STR = 0,
	eAtt_INT = 1,
	eAtt_DEF = 2,
	eAtt_RES = 3,
	eAtt_DEX = 4,
	eAtt_HP = 5,
}
