using System.Collections.Generic;

// Base of every reply of the game server. NvNetworkMsgRoutine maps the reply's JSON onto the command's
// runtime class (a MsgBase subclass): success 1/0, the info notices (msg), the names and descriptions of the
// ids the reply mentions (dict), their resource files (resource: id -> sub id -> CommonRes), the quests the
// request completed (quest_comp) and the event score changes (event_diff).
public class MsgBase
{
	public int success;
	public List<DialogList> msg;
	public Dictionary<string, DictItem> dict = new Dictionary<string, DictItem>();
	public Dictionary<string, Dictionary<string, CommonRes>> resource = new Dictionary<string, Dictionary<string, CommonRes>>();
	public Dictionary<string, int> quest_comp;
	public Dictionary<string, EventScore> event_diff;

	public bool isSuccess
	{
		get { return success == 1; }
	}

	// name of the id in dict, empty when the reply does not name it
	public string GetDictName(int id)
	{
		DictItem item = GetDictItem(id);
		if (item == null || item.name == null)
		{
			return string.Empty;
		}
		return item.name;
	}

	// description of the id in dict, empty when the reply does not name it
	public string GetDictDesc(int id)
	{
		DictItem item = GetDictItem(id);
		if (item == null || item.description == null)
		{
			return string.Empty;
		}
		return item.description;
	}

	// resource entry of the id (sub id "0" is the icon), null when the reply has none
	public CommonRes GetCommRes(string id, string subId)
	{
		if (resource == null || id == null || subId == null)
		{
			return null;
		}
		Dictionary<string, CommonRes> resList;
		if (!resource.TryGetValue(id, out resList) || resList == null)
		{
			return null;
		}
		CommonRes res;
		if (!resList.TryGetValue(subId, out res))
		{
			return null;
		}
		return res;
	}

	// icon file name of the id, empty when the reply has none
	public string GetResIconName(int id)
	{
		CommonRes res = GetCommRes(id.ToString(), "0");
		if (res == null || res.res_filename == null)
		{
			return string.Empty;
		}
		return res.res_filename;
	}

	private DictItem GetDictItem(int id)
	{
		if (dict == null)
		{
			return null;
		}
		DictItem item;
		if (!dict.TryGetValue(id.ToString(), out item))
		{
			return null;
		}
		return item;
	}
}
