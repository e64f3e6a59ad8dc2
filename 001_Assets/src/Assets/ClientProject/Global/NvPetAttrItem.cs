// One attribute of a pet as NvGlobalFunc.GetPetAttrsList lists it: the localized name (with its colon) and the value.
public class NvPetAttrItem
{
	public string attrname = string.Empty;
	public int attrvalue;
}
