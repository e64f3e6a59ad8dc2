// The school (element) a ninjutsu asks for (req_school); NONE: any chara may use it.
public enum ELEMENT_ATTR
{
	NONE = 0,
}
