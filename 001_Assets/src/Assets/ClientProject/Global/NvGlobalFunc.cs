/*
 * Static helpers for a Unity client that uses NGUI. They cover finding scene controllers, walking
 * transform hierarchies, parsing strings and colours, saving and loading JSON, toggling sprite
 * check states, building pet attribute tables, and tracking atlas textures. The class keeps no
 * mutable state. Most lookups go through objects found by name, tag or type, or through singletons
 * fetched by string key with Singlton.getInstance. Several methods build on each other:
 * SetCheckSprite and the code-check tags use GetFirstString and GetLastString, and the pet
 * attribute builders delegate each field to SetAttrResList or SetAttrTextList.
 */
using UnityEngine;
using System.IO;
using NvLitJson;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

/// <summary>
/// Used only through its static members, though it derives from MonoBehaviour so it can call
/// FindObjectOfType without qualification.
/// </summary>
public class NvGlobalFunc : MonoBehaviour {

	/// <summary>
	/// NGUI inline colour tags in "[rrggbb]" form, meant to be prefixed to label text so that the
	/// text after the tag takes that colour.
	/// </summary>
	public static string TextColorWhite = "[ffffff]";
	public static string TextColorGreen = "[00540a]";
	public static string TextColorBlack = "[000000]";
	public static string TextColorRed = "[ff0000]";

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

	}

	//获取表现层对象 如果没有返回NULL
	public static GameObject GetResObj(GameObject logicobj)
    {
        // Returns null when the object has no NvCharacterView; otherwise it returns whatever the
        // view reports as its presentation object.
        GameObject resobj = null;
        NvCharacterView characterview = logicobj.GetComponent<NvCharacterView>();
        if (characterview != null)
        {
            resobj = characterview.GetResObj();
            return resobj;
        }
        return resobj;
    }

	public static  void SetLayer(GameObject obj , string layer)
	{
		// Passing true includes inactive descendants, and the root's own Transform is part of the
		// result, so the whole subtree is relabelled.
		Transform[] tfmlist = obj.GetComponentsInChildren<Transform>(true);
		for(int i=0;i<tfmlist.Length;i++)
		{
			tfmlist[i].gameObject.layer = LayerMask.NameToLayer(layer);
		}
	}

	/// <summary>
	/// Splits on any of the given characters and returns the last piece; for example
	/// "Assets/UI/Main.cs" split on '/' gives "Main.cs". A string with no separator comes back
	/// whole.
	/// </summary>
	public static string GetLastString(string res , char[] m_spiltwords)
	{
		string[] words;
		string history = res;
		words = history.Split(m_spiltwords);
		if (words.Length > 0)
		{
			return words[words.Length-1];
		}
		return string.Empty;
	}

	/// <summary>
	/// Mirror of GetLastString that keeps the first piece; "btn_tab_on" split on '_' gives "btn".
	/// </summary>
	public static string GetFirstString(string res , char[] m_spiltwords)
	{
		string[] words;
		string history = res;
		words = history.Split(m_spiltwords);
		if (words.Length > 0)
		{
			return words[0];
		}
		return string.Empty;
	}

	public static void ReviseJsonString(ref string stream)
	{
		// U+FEFF is the byte order mark; every occurrence is removed, not just a leading one, so
		// the JSON parser sees only the text between them.
		char ch = (char)0xFEFF;
		char[] sepStringArr = { ch };
		string[] strArr =   stream.Split(sepStringArr,System.StringSplitOptions.RemoveEmptyEntries);
		stream = string.Empty;
		for( int i = 0  ; i < strArr.Length ; ++i )
		{
			stream += strArr[i];
		}
	}
	// DataToJson 存在  JSON 存在编辑器 路径在资源目录下
	public static void SaveJson(object obj   ,string filepathandname  ){
		Utility.DebugLogWarning("========> SaveJson:   " + filepathandname);
		if (Application.isEditor  ) {
			string comp = "./" + filepathandname;
			if (System.IO.File.Exists(comp)) {
				System.IO.File.Delete(comp);
			}

			// A non-appending writer replaces any previous contents; closing the TextWriter
			// flushes the pretty-printed LitJson output to disk.
			TextWriter tw = new StreamWriter(comp,false);
			JsonWriter tj = new JsonWriter(tw);
			tj.PrettyPrint = true;
			JsonMapper.ToJson(obj, tj);
			tw.Close();
		}
	}

	public static void SaveJson(string tex  ,string filepathandname  ){
		// Writes only when both NvConst flags are set, so release or quiet builds skip all file
		// I/O.
		if (!NvConst.kIsWriteMsg || !NvConst.kIsDebugBuild)
			return;
		Utility.DebugLogWarning("========> SaveJson:   " + filepathandname);
		string comp = string.Empty;
		// On iOS the file goes under persistentDataPath and in the editor under the working
		// directory; on every other platform comp stays empty and the method returns without
		// writing.
		if ( Application.platform == RuntimePlatform.IPhonePlayer ) 
		{
			comp = Application.persistentDataPath + "/" + filepathandname;
		}
		else if (Application.isEditor  ) {
			comp = "./" + filepathandname;
		}

		if( comp == string.Empty )
			return;
		if (System.IO.File.Exists(comp)) {
			System.IO.File.Delete(comp);
		}
		Utility.DebugLogWarning("ZZZZZZZZZZZZZZZZ   :" + comp );
		TextWriter tw = new StreamWriter(comp,false);
		tw.Write(tex);
		tw.Close();
	}

	public static  void LoadJson( out object obj,string filepathandname     ){
		Utility.DebugLog("====> LoadJson: " + filepathandname);
		// Resources.Load takes a path relative to a Resources folder with no file extension. The
		// asset must exist, because its text is read straight away.
		TextAsset ta = (TextAsset)Resources.Load(filepathandname,typeof(TextAsset));
		string objstring = ta.text;

		// The result is always deserialised as a map of string to CharMotionTable, whatever the
		// caller goes on to cast obj to.
		obj = JsonMapper.ToObject<Dictionary<string,CharMotionTable>>(objstring);
	}

	//判断角色移动是否已经停止 移动或者和目标位置距离很近的情况
	public  static bool IsStopMove(Vector3 curpos ,Vector3 dstpos , float speed)
	{
		//体积是3D 高度视为无效值 定位点都在地面上
		//此函数用于RTS 移动元素所以视为无效值
		curpos.y = 0;
		// Both heights are zeroed so that only ground-plane distance counts; a unit standing under
		// its target counts as arrived.
		dstpos.y = 0;
		Vector3 path = dstpos - curpos;
		float len = path.magnitude;
		//设置Time.smoothDeltaTime 最大值 对应性能为每秒10帧极限情况
		float deltatime = Mathf.Min(Time.smoothDeltaTime,0.1f);
		//避免不动
		deltatime = Mathf.Max(0.0001f,deltatime);

		//计算角色下一帧移动的距离。
		//这里需要和角色速度联动
		float nextlen = deltatime * speed;
		//相当于走完下一帧的位置。
		if ( nextlen > len) {
			return true;
		}
		return false;
	}

	public static NvSkillController GetSkillController()
	{
		// Requires an object named exactly "NvFightSceneControllerObj" carrying
		// NvFightSceneController to be in the scene.
		GameObject tfmobj = GameObject.Find("NvFightSceneControllerObj");

		NvFightSceneController fightSceneControl = tfmobj.GetComponent<NvFightSceneController>();

		return fightSceneControl.skill;
	}
	
	public static NvFightController GetFightController() 
	{
		// Returns the first active NvFightController found, or null when there is none.
		NvFightController fightControl = FindObjectOfType(typeof(NvFightController)) as NvFightController;
		
		return fightControl;
	}

	public static NvFightPostionController GetFightPostionController() 
	{
		// Unlike GetFightController, this dereferences the found controller directly, so a fight
		// scene controller must exist.
		NvFightSceneController fightSceneControl = FindObjectOfType(typeof(NvFightSceneController)) as NvFightSceneController;
		
		return fightSceneControl.fightpos;
	}



	public static void PrintPassTime(string str , System.DateTime starttime)
	{
		System.DateTime st1 = starttime;
		System.DateTime st2 = System.DateTime.Now;
		// Uses local wall-clock time, so the value is the elapsed milliseconds between starttime
		// and this call.
		string mm =  (st2 - st1).TotalMilliseconds.ToString();
		Utility.DebugLog("=======> " + str + "   Pass Time(mill)L:  " + mm);
	}

	public static TechnologyType ConvertScienceIdToTechnologyType(int id)
	{
		// Any id outside the four listed cases keeps the default MONEY_PROMOTION.
		TechnologyType type = TechnologyType.MONEY_PROMOTION;
		switch( id )
			{
			case 710926: 
				type = TechnologyType.MATURITY_PROMOTION;
				break;
			case 710927:
				type = TechnologyType.MONEY_PROMOTION;
				break; 
			case 710928:
				type = TechnologyType.PVE_RECOVERY;
				break;
			case 710929:
				type = TechnologyType.PVP_RECOVERY;
				break;
			}

		return type;
	}

	public static NvConstructionController GetNvConstructionController()
	{
		// Returns null instead of throwing when no object is named "Construction Controller".
		GameObject tfmobj = GameObject.Find("Construction Controller");
		if ( tfmobj!= null )
		{
			NvConstructionController control = tfmobj.GetComponent<NvConstructionController>();
			return control;
		}
		return null;
	}

	public static NvCharacterView GetCharacterView( int  gid )
	{
		// Both character lookups go through the singleton registered under the key
		// "NvCharacterController" and forward gid unchanged.
		return (Singlton.getInstance("NvCharacterController") as NvCharacterController).GetCharacterView(gid);
	}

	public static NvCharacterModule GetCharacterModule( int  gid )
	{
		return (Singlton.getInstance("NvCharacterController") as NvCharacterController).GetCharacterModule(gid);
	}

	public static void SetCheckSpriteList(UISprite sprite, bool m_IsChecked)
	{
		// Applies the state to every active UISprite under the sprite's parent, including the
		// sprite itself, its siblings and their descendants, which puts a whole group into the
		// same state.
		GameObject listobj = sprite.transform.parent.gameObject;
		if( listobj != null )
		{
			var sps = listobj.GetComponentsInChildren<UISprite>();
			foreach( UISprite sp in sps )
			{
				SetCheckSprite( sp , m_IsChecked );
			}
		}
	}

	public static void SetCheckSprite(UISprite sprite, bool m_IsChecked)
	{
		string res = sprite.spriteName;
		char[] m_spiltwords = { '_' };
		
		if (m_IsChecked)
		{
			// Everything after the first underscore is replaced, so "btn_tab_off" becomes
			// "btn_on". A name with no underscore just gets the suffix appended.
			sprite.spriteName = NvGlobalFunc.GetFirstString(res, m_spiltwords) + "_on";
		}
		else
		{
			sprite.spriteName = NvGlobalFunc.GetFirstString(res, m_spiltwords) + "_off";
		}
	}

	/// <summary>
	/// Same renaming rule as the UISprite overload, applied to NvUIImage.
	/// </summary>
	public static void SetCheckSprite(NvUIImage sprite, bool m_IsChecked)
	{
		string res = sprite.spriteName;
		char[] m_spiltwords = { '_' };
		
		if (m_IsChecked)
		{
			sprite.spriteName = NvGlobalFunc.GetFirstString(res, m_spiltwords) + "_on";
		}
		else
		{
			sprite.spriteName = NvGlobalFunc.GetFirstString(res, m_spiltwords) + "_off";
		}
	}

	// 取平均值
	public static Vector3 Average(Vector3[] poslist)
	{
		// Component-wise mean: (0,0,0) and (2,4,6) give (1,2,3). An empty array divides zero by
		// zero, which gives NaN components.
		Vector3 result = Vector3.zero;
		//计算移动点
		foreach( Vector3 sub in poslist)
		{
			result.x += sub.x;
			result.y += sub.y;
			result.z += sub.z;
		}
		result.x /= poslist.Length;
		result.y /= poslist.Length;
		result.z /= poslist.Length;
		return result;
	}

	public static void TryToGC()
	{
		System.GC.Collect();
		Utility.DebugLogWarning("!! -------> TryToGC ");
	}

	public static void UnLoadAndTryToGC()
	{
		// 卸载assets里面没被引用的资源。
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		Utility.DebugLogWarning("!! -------> UnLoadAndTryToGC");
	}

	/// <summary>
	/// Builds a parent-first path without a leading slash, such as "Root/Panel/Button". It stops
	/// after 30 ancestors, so deeper objects get a truncated prefix.
	/// </summary>
	public static string GetAllName(GameObject obj)
	{
		if (obj == null)
			return string.Empty;

		int safecount = 0;
		string result = obj.name;
		Transform tfm = obj.transform.parent;
		while (tfm != null && safecount < 30) 
		{
			result = tfm.name + "/" + result;
			tfm = tfm.parent;
			safecount++;
		}
		return result;
	}

	// 由上至下的遍历路径
	public delegate void FuncOnErgodic(GameObject child, object arg);
	/// <summary>
	/// Breadth-first walk with a list used as a queue: the target is visited first, then each level
	/// in child-index order. The callback runs before the node's children are enqueued, so children
	/// it adds are visited too.
	/// </summary>
	public static void GameObjectChildrenErgodic(GameObject target, FuncOnErgodic fuc, object arg)
	{
		List<Transform> alllist = new List<Transform>();
		alllist.Add(target.transform);
		while (alllist.Count > 0)
		{
			Transform tfm = alllist[0];
			alllist.RemoveAt(0);

			fuc(tfm.gameObject, arg);

			for (int i = 0; i < tfm.childCount; i++)
			{
				alllist.Add(tfm.GetChild(i));
			}
		}
	}

	/// <summary>
	/// Maps each nonzero attribute to a resource key such as "fire" or "hp". Zero attributes are
	/// left out, and a null character yields an empty dictionary.
	/// </summary>
	public static  Dictionary<string,int> GetPetAttrResNameForPet(NvFormingProxy.FormingCharacter chr)
	{
		Dictionary<string,int> attrlist = new Dictionary<string, int>();
		if (chr != null)
		{
			SetAttrResList(ref attrlist, chr.res, "kang");
			SetAttrResList(ref attrlist, chr.wiz, "zhi");
			SetAttrResList(ref attrlist, chr.earth, "dust");
			SetAttrResList(ref attrlist, chr.fire, "fire");
			SetAttrResList(ref attrlist, chr.def, "fang");
			SetAttrResList(ref attrlist, chr.hp, "hp");
			SetAttrResList(ref attrlist, chr.mp, "mp");
			SetAttrResList(ref attrlist, chr.str, "li");
			SetAttrResList(ref attrlist, chr.dex, "min");
			SetAttrResList(ref attrlist, chr.water, "water");
			SetAttrResList(ref attrlist, chr.air, "wind");
			SetAttrResList(ref attrlist, chr.thunder, "thunder");
		}

		return attrlist;
	}

	/// <summary>
	/// Same mapping as the FormingCharacter overload, for player base data.
	/// </summary>
	public static Dictionary<string, int> GetPetAttrResNameForPet(NvPlayerData.NvCharaBaseData chr)
	{
		Dictionary<string, int> attrlist = new Dictionary<string, int>();
		if (chr != null)
		{
			SetAttrResList(ref attrlist, chr.res, "kang");
			SetAttrResList(ref attrlist, chr.wiz, "zhi");
			SetAttrResList(ref attrlist, chr.earth, "dust");
			SetAttrResList(ref attrlist, chr.fire, "fire");
			SetAttrResList(ref attrlist, chr.def, "fang");
			SetAttrResList(ref attrlist, chr.hp, "hp");
			SetAttrResList(ref attrlist, chr.mp, "mp");
			SetAttrResList(ref attrlist, chr.str, "li");
			SetAttrResList(ref attrlist, chr.dex, "min");
			SetAttrResList(ref attrlist, chr.water, "water");
			SetAttrResList(ref attrlist, chr.air, "wind");
			SetAttrResList(ref attrlist, chr.thunder, "thunder");
		}
		return attrlist;
	}

	public static void SetAttrResList(ref Dictionary<string, int> attrlist, int attr, string resname)
	{
		// Zero means the attribute is absent, and assigning through the indexer overwrites an
		// existing key instead of throwing on duplicates.
		if (attr != 0)
		{
			attrlist[resname] = attr;
		}
	}

	/// <summary>
	/// chr must be non-null. Entries are keyed by the uppercase attribute code, the same code used
	/// to look up its localized name.
	/// </summary>
	public static Dictionary<string,NvPetAttrItem> GetPetAttrsList(NvFormingProxy.FormingCharacter chr,bool needplus = false)
	{
		Dictionary<string,NvPetAttrItem> attrlist = new Dictionary<string,NvPetAttrItem>();
		SetAttrTextList(ref attrlist, chr.hp, "HP",needplus);
		SetAttrTextList(ref attrlist, chr.str, "STR",needplus);
		SetAttrTextList(ref attrlist, chr.wiz, "WIZ",needplus);
		SetAttrTextList(ref attrlist, chr.def, "DEF",needplus);
		SetAttrTextList(ref attrlist, chr.res, "RES",needplus);
		SetAttrTextList(ref attrlist, chr.dex, "DEX",needplus);
		SetAttrTextList(ref attrlist, chr.fire, "FIRE",needplus);
		SetAttrTextList(ref attrlist, chr.earth, "EARTH",needplus);
		SetAttrTextList(ref attrlist, chr.air, "AIR",needplus);
		SetAttrTextList(ref attrlist, chr.water, "WATER",needplus);
		SetAttrTextList(ref attrlist, chr.thunder, "THUNDER",needplus);

		return attrlist;
	}

	public static void SetAttrTextList(ref Dictionary<string,NvPetAttrItem> attrlist, int attr, string texvalue,bool isneedplus = false)
	{
		// The localized colon, plus the "plus" string when isneedplus is set, are fetched on every
		// call, even for a zero attribute that adds nothing.
		NvLocalizationManager localization = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
		string colon = localization.GetValue("Colon");
		string pluscolon =localization.GetValue("plus");

		if (isneedplus) {
			colon += pluscolon;
		}

		if (attr != 0)
		{
			// The label is the localized attribute name followed by the colon suffix; the raw
			// value is kept separately in attrvalue.
			string str = localization.GetValue(texvalue)+ colon;
			
			NvPetAttrItem item = new NvPetAttrItem();
			item.attrname = str;
			item.attrvalue = attr;
			attrlist[texvalue]=item;
		}
	}

	/// <summary>
	/// Truncates toward zero to 1/size steps: with size 100, 1.2345 prints as 1.23 and -1.239 as
	/// -1.23.
	/// </summary>
	public static string GetVector3Str( Vector3 vec ,float  size = 100)
	{
		return "(" + (int)(vec.x*size)/size + "," + 
			(int)(vec.y*size)/size + "," + 
				(int)(vec.z*size)/size +")";
	}

	// 获取随机坐标
	public static Vector3 GetRadomPostion( Transform[] posrange , bool islocal = true )
	{
		Vector3 curpos = Vector3.zero;

		// At least two transforms are needed, and any null entry also returns Vector3.zero.
		if( posrange.Length < 2 )
		{
			return curpos;
		}
		
		for( int i = 0 ; i <posrange.Length;++i )
		{
			if( posrange[i] == null )
				return curpos;
		}

		if( islocal == true )
		{
			// x is drawn between the two corners' x values and y between their y values. z is
			// always taken from the first corner, so the point stays on that corner's plane.
			float x  = Random.Range(posrange[0].localPosition.x, posrange[1].localPosition.x);
			float y  = Random.Range(posrange[1].localPosition.y, posrange[0].localPosition.y);
			curpos = new Vector3(x,y,posrange[0].localPosition.z);
		}
		else{
            float x = Random.Range(posrange[0].position.x, posrange[1].position.x);
			float y = Random.Range(posrange[1].position.y, posrange[0].position.y);
			curpos = new Vector3(x,y,posrange[0].position.z);
		}
		return curpos;
	}

	//获取子节点的真实的世界坐标
	public static Vector3 GetChildRealPostion(GameObject pos ){

		Transform curtfm = pos.transform;

		Vector3 desreultpos = pos.transform.localPosition;

		int safecount = 0;
		// Each pass applies the parent's scale, then its rotation, then its position, matching
		// Unity's transform order. Example: local (1,0,0) under a parent scaled 2 at (5,0,0) with
		// no rotation gives (7,0,0).
		while(curtfm.parent != null)
		{
			desreultpos = curtfm.parent.localRotation * Vector3.Scale(curtfm.parent.localScale, desreultpos) + curtfm.parent.localPosition;
			curtfm = curtfm.parent;
			safecount++;
		}

		return desreultpos;
	}

	/// <summary>
	/// Returns the object's localPosition as it stands; the postion argument is not read.
	/// </summary>
	public static Vector3 GetChildLocalPostion(Vector3 postion,GameObject pos ){

		Transform curtfm = pos.transform;

		Vector3 desreultpos = pos.transform.localPosition;

		return desreultpos;
	}

	public static string GetGameObjectPath(GameObject obj) 
	{
		// Unlike GetAllName, this has no depth limit and adds a leading slash, giving for example
		// "/Root/Panel/Button".
		System.Text.StringBuilder path = new System.Text.StringBuilder(obj.name);
		while (obj.transform.parent != null) 
		{
			obj = obj.transform.parent.gameObject;
			path.Insert(0, "/").Insert(0, obj.name);
		}
		path.Insert(0, "/");
		
		return path.ToString();
	}

	///=============================
	/// IList<V> 是基于ICollection<V> 的序列。List<int> 实现了IList<V>
	/// ICollection ：代表一组对象 List<*> 实现了ICollection 初始化方法
	/// Config.Readmap 只想修改这组对象 所以使用ICollection
	/// 
	/// 额外的C 只是为了保证类型安全。否则就变arraylist了。
	/// C必须是ICollection<V> 的子类型 List<int> 是ICollect<int>的子类型
	public static void AddValueToDicList<K, V, C>(ref Dictionary<K, C> dic, K key, V oneValue) 
		where C : ICollection<V>, new()
	{
		C values;
		if (!dic.TryGetValue(key, out values))
		{
			values = new C();
			dic.Add(key, values);
		}

		values.Add(oneValue);
	}

	//RGB格式 "(255;255;255;255)" 最左边是r 然后依次为 g b a
	public static Color StringToColor( string splitstring )
	{
		string[] words;
		string[] split = new string[]{"(",";",")"};
		// Splitting on "(", ";" and ")" without empties means "(255;128;0;255)" yields four
		// numbers, giving r=1, g≈0.502, b=0, a=1.
		words = splitstring.Split(split,System.StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 4) {
			Color color ; 
			color = new Color();
			color = Color.white;
			if( words[0] !=string.Empty && words[1] != string.Empty && words[2] !=string.Empty && words[3] !=string.Empty) 
			{
				color.r  = float.Parse(words[0]) / 255.0f;
				color.g  = float.Parse(words[1]) / 255.0f;
				color.b  = float.Parse(words[2]) / 255.0f;
				color.a  = float.Parse(words[3]) / 255.0f;
			}
			return color;
		}
		// Any count other than four returns fully transparent black; a component that is not a
		// number makes float.Parse throw.
		return new Color(0f,0f,0f,0f);
	}

	public static string GetDownLoadURL(DownLoadURL item)
	{
		string downloadurl = string.Empty;
		// Only the item's android field is read.
		downloadurl = item.android;

		return downloadurl;
	}

	// 调用开始 --- 每次使用必须调用
	public static void BeginCheckCode()
	{
		// Skipping one frame makes frame 0 the caller, so the tag names the calling file and line,
		// for example "Fight.cs Line: 42". The file name needs debug symbols, and only '/' is
		// treated as a separator.
		StackTrace trace = new StackTrace(1, true);
		
		char[] words = { '/' };
		string tag = GetLastString(trace.GetFrame(0).GetFileName(), words) + " Line: " + trace.GetFrame(0).GetFileLineNumber();
		CodeChecker.BeginCheck(tag);
	}
	
	// 调用结束 --- 每次使用必须调用
	public static void EndCheckCode()
	{
		// The tag is built from this call's own caller line, so it differs from the tag
		// BeginCheckCode built.
		StackTrace trace = new StackTrace(1, true);

		char[] words = { '/' };
		string tag = GetLastString(trace.GetFrame(0).GetFileName(), words) + " Line: " + trace.GetFrame(0).GetFileLineNumber();
		CodeChecker.EndCheck(tag); 
	}

    // 加载资源路径store
    public static UnityEngine.Object ResourceLoad(string url, System.Type type = null)
    {
        // An empty url returns null without touching Resources; a null type loads the first asset
        // found at that path.
        if (url != string.Empty)
        {
            if (type == null)
            {
                return Resources.Load(url);
            }
            else
            {
                return Resources.Load(url, type);
            }
        }
        return null;
    }

    //! GameObject prefab 用类成员负责管理的Prefab
	public static Object Instantiate(GameObject prefab)
	{
		// Clones the given prefab; a null prefab returns null instead of throwing.
		if (prefab != null)
		{
			return UnityEngine.Object.Instantiate(prefab); 
		}
		return null;
	}

	public static Object Instantiate(string url, System.Type type = null)
	{
		Object Var = null;
		// Loads from Resources, then clones; an empty url or a failed load both return null.
		if( url != string.Empty )
		{
			Utility.DebugLogWarning("===>>> Instantiate: " + url);
			if (type == null)
				Var = Resources.Load(url);
			else
				Var = Resources.Load(url, type);
		}

		if( Var != null )
		return UnityEngine.Object.Instantiate(Var); 

		return null;
	}


	public static void SetAtlasTexture(GameObject obj)
	{
		if(obj == null)
		{
			Utility.DebugLogError("==>>SetAtlasTexture obj==null");
			return ;
		}
		// Includes inactive sprites. Each atlas's texture is fetched from the AtlasHoldTable
		// singleton by atlas name and assigned to that atlas's material.
		var sps = obj.GetComponentsInChildren<UISprite>(true);


		AtlasHoldTable table =Singlton.getInstance("AtlasHoldTable") as AtlasHoldTable ;

		for (int i = 0; i < sps.Length; ++i)
		{
			UIAtlas at = sps[i].atlas;
			Texture tex = null;
			if (at != null)
			{
				tex = table.LoadAtlasTexture(at.name);
			}
			//添加时 不关注 其是否存在
			if( at != null && at.spriteMaterial != null )
			{
				if (tex != null)
				{
					at.spriteMaterial.mainTexture = tex;
					continue;
				}
				else
				{
					// A missing texture is only logged, with the full hierarchy name of obj; the
					// material keeps whatever texture it had.
					Utility.DebugLogError("Add SetAtlasTexture ====>>> tex==null obj: " + NvGlobalFunc.GetAllName(obj) + " atlas: " + at.name);
				}
			}
		}
	}

    // 清理 需要卸载的 真正set Null
	public static void RealRemoveAtlasTexture(AtlasHoldTable table,List<string>realunload)
	{
		// Hands the list straight to the table, which does the actual clearing.
		table.ClearAtlas(realunload);
	}

    // 预卸载 准备UnLoad的Atlas
	public static List<string> PreUnloadAtlasTexture(string _name ,AtlasHoldTable table,NvAtlasRecorder recorder)
	{
		List<string> tempunloadlist = new List<string>();
			
		// A null list from the recorder means nothing is registered for this UI name, and an empty
		// list is returned. Otherwise the table decides which atlases remain in the result.
		string[] picnamelist = recorder.GetUnLoaderNeedAtlas(_name);
		
		if (picnamelist != null)
		{
			tempunloadlist = picnamelist.ToList<string>();
            // 从unloadlist 的Dictionary 中去除 原理  注册一个listener （UI 消失到达的事件 （在数据列表中去除Atlas 
            // 后续如果加载Atlas 将从数据列表中添加）如果前后相同 会 彼此相互+- 不影响
			return table.PreUnLoadAtlasAndRemoveListen(_name, tempunloadlist);
		}
		return tempunloadlist;
	}

	//将UI的对应的Atlas添加到AtlasHoldTable  
	public static void AddAtlasTexture(string _name )
	{
		AtlasHoldTable table 			= Singlton.getInstance("AtlasHoldTable") as AtlasHoldTable;
		NvAtlasRecorder recorder 		= Singlton.getInstance("NvAtlasRecorder") as NvAtlasRecorder; 

		// Registers the UI name as a user of the atlases the recorder lists for it.
		string[] picnamelist2	= recorder.GetUnLoaderNeedAtlas(_name);
		//！调用SetAtlasUse 添加Atlas
		table.SetAtlasUse(_name, picnamelist2);
	}

	public static bool CheckAtlasRecorder(string _name)
	{
		NvAtlasRecorder recorder 		= Singlton.getInstance("NvAtlasRecorder") as NvAtlasRecorder; 

		// True only when the recorder has both an in-use list and an unload list for the name.
		string[] picnamelist	= recorder.GetUINeedAtlas(_name);
		string[] picnamelist2	= recorder.GetUnLoaderNeedAtlas(_name);
		if (picnamelist == null)
		{
            Utility.DebugLog("====>>>>CheckAtlasRecorder _name: " + _name + "  needatlas==null");
			return false;
		}
		if (picnamelist2 == null)
		{
			Utility.DebugLog("====>>>>CheckAtlasRecorder _name: " + _name + "  needunloadatlas==null");
			return false;
		}

		return true;
	}




	public static void SetLockLitTime()
	{
		// Does nothing when no NvConstructionView is present.
		NvConstructionView view = FindObjectOfType(typeof(NvConstructionView)) as NvConstructionView;
		if (view != null )
		{
			view.OnLockLitTimeForCloseDlg();
		}
	}

	//传入newGui大的UIPanel给出其剪裁位置的两个对角点的顶点和底点坐标 
	public static Vector2[] GetClipCheckPoint( UIPanel m_UIPanel , float m_CheckPointOffset  )
	{

		Vector2[] arr = new Vector2[2];
		
		arr[0] = Vector2.zero;
		// NGUI's clipRange holds centre x, centre y, width and height. Example: a panel at the
		// origin with clipRange (0,0,200,100) and offset 10 gives a top-left of (-110,60) and a
		// bottom-right of (110,-60).
		arr[0].x = m_UIPanel.transform.localPosition.x + m_UIPanel.clipRange.x - m_UIPanel.clipRange.z / 2 - m_CheckPointOffset; //离顶点距离
		arr[0].y = m_UIPanel.transform.localPosition.y + m_UIPanel.clipRange.y + m_UIPanel.clipRange.w / 2 + m_CheckPointOffset;
		
		arr[1] = Vector2.zero;
		arr[1].x = m_UIPanel.transform.localPosition.x + m_UIPanel.clipRange.x + m_UIPanel.clipRange.z / 2 + m_CheckPointOffset;
		arr[1].y = m_UIPanel.transform.localPosition.y + m_UIPanel.clipRange.y - m_UIPanel.clipRange.w / 2 - m_CheckPointOffset;

		return arr;
	}


	public static void  SetGameObject( string name ,Transform parent   ,Vector3 pos , bool isworld = true) 
	{
		GameObject obj = new GameObject(name);
		// The parent is set before the position, so a local position is measured from that parent;
		// a null parent makes the object a root.
		obj.transform.parent = parent;
		if ( isworld ) {
			obj.transform.position = pos ;
		}
		else{
			obj.transform.localPosition = pos ;
		}
	}


	public static void SetEnableCamera(bool isenable )
	{
		//开启主摄像机
		GameObject gaCamera = GameObject.FindGameObjectWithTag("MainCamera");
		if(gaCamera != null)
		{
			// The camera found by the MainCamera tag and the UI camera found by hierarchy path are
			// both switched, each only if it is found.
			gaCamera.camera.enabled = isenable ;
		}
		//开启GUI摄像机
		GameObject guicamera = GameObject.Find("GameUICamera/GameUILayout Camera");
		if( guicamera != null )
		{
			guicamera.camera.enabled = isenable;
		}
	}

    public static  T GetComponentInst<T>( GameObject  gObj ) where T : Component
	{
		// Get-or-add: at most one extra component of type T is added, and an existing one is
		// reused.
		T comp = gObj.GetComponent<T>();

        if (comp == null)
        {
            comp = gObj.AddComponent<T>();
        }

		return comp;
	}




}
