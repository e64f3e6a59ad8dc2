using System.Collections.Generic;

// Reply of the character list (charaList): the player's characters and pets, the equipment and crafts in the
// bag (id -> item), the recruit buttons, the star-up costs, the player's guild, how many characters may fight,
// and the player's state.
public class MsgCharaList : MsgBase
{
	// what a forming page asks the list for (the access code of NvFormingProxy.RequestCharaList)
	public enum CONTENT
	{
		ALL = 0,
	}

	public List<NvPlayerData.NvCharaAttrData> chara_list = new List<NvPlayerData.NvCharaAttrData>();
	public List<NvPlayerData.NvPetAttrData> pet_list = new List<NvPlayerData.NvPetAttrData>();
	public Dictionary<string, NvPlayerData.NvEquipAttrData> equip_list = new Dictionary<string, NvPlayerData.NvEquipAttrData>();
	public Dictionary<string, NvPlayerData.NvCraftAttrData> craft_list = new Dictionary<string, NvPlayerData.NvCraftAttrData>();
	public List<SearchButtonData> hire_params = new List<SearchButtonData>();
	public StarUpParam star_up_param;
	public CharaGuildInfo guild_info;
	public int max_battle_chara;
	public UserBaseData owner;
}
