// The kind of a chara's body (Appearance.m_CharaType), which picks its attack voice in battle. The kinds are the
// appearance kinds of the appearance table (AppearanceType), under their battle names.
public enum CharacterType
{
	CHAR_JOB_BOY = (int)AppearanceType.BOY,
	CHAR_JOB_OJIZ = (int)AppearanceType.UNCLE,
	CHAR_JOB_NINJA = (int)AppearanceType.NINJIA,
	CHAR_JOB_LADYBOY = (int)AppearanceType.LADYBOY,
	CHAR_JOB_GIRL = (int)AppearanceType.GIRL,
	CHAR_JOB_LADY = (int)AppearanceType.LADY,
	CHAR_JOB_KUNNOICHI = (int)AppearanceType.KUNNOICHI,
	CHAR_JOB_WOLF = (int)AppearanceType.WOLF,
	CHAR_JOB_SNAKE = (int)AppearanceType.SNAKE,
	CHAR_JOB_FROG = (int)AppearanceType.FROG,
	CHAR_JOB_ANT = (int)AppearanceType.ANT,
	CHAR_JOB_SAND = (int)AppearanceType.SAND,
	CHAR_JOB_DOG = (int)AppearanceType.FOX,
	CHAR_JOB_GHOST = (int)AppearanceType.GHOSTFIRE,
	CHAR_JOB_SPRING_ZOMBI = (int)AppearanceType.ZOMBIE,
	CHAR_JOB_SPRING_SKELETON = (int)AppearanceType.SKELETON,
	CHAR_JOB_SPRING_STONE = (int)AppearanceType.STONE,
	CHAR_JOB_SPRING_DEVIL = (int)AppearanceType.DEVIL,
	CHAR_JOB_SPRING_WATER = (int)AppearanceType.GHOST,
	CHAR_JOB_RED_SPRING_SATANMONKEY = (int)AppearanceType.MONKEY,
	CHAR_JOB_RED_SPRING_TREE = (int)AppearanceType.TREE,
	CHAR_JOB_RED_SPRING_MONS = (int)AppearanceType.MONST,
	CHAR_JOB_RED_SPRING_CHICK = (int)AppearanceType.CHICK,
}
