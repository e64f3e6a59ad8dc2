// The data shown by one element of a pager page (IPageElement.SetContext): a marker that data classes such as
// NvPlayerData.NvEquipAttrData and NvCraftAttrData carry so a pager can hold them in one list.
public interface IPageElementContext
{
}
