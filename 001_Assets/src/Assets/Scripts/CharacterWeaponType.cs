// The weapon kind (Appearance.m_WeaponType) of magic, after the weapon kinds of the appearance table (WeaponType),
// which picks the magic sound of its hits in battle.
public enum CharacterWeaponType
{
	Magic = (int)WeaponType.THROWWEAPON + 1,
}
