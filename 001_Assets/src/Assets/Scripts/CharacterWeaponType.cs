// The kind of a chara's weapon (Appearance.m_WeaponType), which picks the sound of its hits in battle: the
// weapon kinds of the appearance table (WeaponType), and magic after them.
public enum CharacterWeaponType
{
	SHARP = (int)WeaponType.SHARPWEAPON,
	BLUNT = (int)WeaponType.BLUNTWEAPON,
	Magic = (int)WeaponType.THROWWEAPON + 1,
}
