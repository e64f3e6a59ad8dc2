/*
 * Runs a help dialog. Start hides the menu bar and asks the server for help data, and Update steps
 * a small state machine that plays the intro animations and then turns on the help camera. When
 * the reply arrives, OnOk opens a first topic, and OnClickButton maps the clicked GameObject's
 * name to a topic id. ProgressButton uses that id to size the content table and starts one
 * DownLoadPic coroutine per picture, with counter tracking how many are still running so the
 * loading block can be lifted when the count reaches zero. Closing plays the outro clips, and
 * Update then tears the dialog down.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class UIHelpManager : MonoBehaviour
{
	/// <summary>
	/// Carries what one picture coroutine needs: the image file name plus the texture and label of
	/// one content row.
	/// </summary>
	public class SendLoadPicItem
	{
		public string name;

		public UITexture itme;

		public UILabel label;
	}

	/// <summary>
	/// Update has no case for STATE_UPDATE or STATE_END, so the machine idles in STATE_UPDATE until
	/// on_Btn_Close moves it on, and it stays in STATE_END for good.
	/// </summary>
	public enum Help_State
	{
		STATE_INIT,
		STATE_START,
		STATE_READYUPDATE,
		STATE_UPDATE,
		STATE_UPDATETOEND,
		STATE_END
	}

	public enum HelpButton_Type
	{
		TYPE_ARENA,
		TYPE_EQUIPMENT,
		TYPE_FRIEND,
		TYPE_GAMEBRIEF,
		TYPE_GRAB,
		TYPE_MONEYTREE,
		TYPE_RECRUIT,
		TYPE_TASK
	}

	public Animation UIAnimate;

	public Animation UIAnimate1;

	public Animation UIAnimate2;

	public GameObject UIRootGameObject;

	public UIHelpManager.Help_State curState;

	public Camera HelpCamera;

	public UISprite HelpSprite;

	public MsgHelpInfo HelpInfo;

	public UITexture HelpTextrue;

	public UIHelpItem curHelpItem;

	public UILabel HelpDisplayTxt;

	public GameObject TempleForContent;

	public GameObject StartGameobject;

	public GameObject HuntGameobject;

	public List<GameObject> objList = new List<GameObject>();

	/// <summary>
	/// Textures loaded by DownLoadPic; they are destroyed when OnClickButton switches to another
	/// topic.
	/// </summary>
	private List<Texture2D> picList = new List<Texture2D>();

	public UITable ContentList;

	public UIDraggablePanel ContentPannel;

	/// <summary>
	/// Count of DownLoadPic coroutines started but not finished; at zero the table is repositioned
	/// and the block released.
	/// </summary>
	private int counter;

	public UIScrollBar listBar;

	private static Dictionary<string, int> py;

	private void Start()
	{
		Utility.SetMenuBarVisible(false);
		this.curState = UIHelpManager.Help_State.STATE_INIT;
		// The camera stays off for the first two frames: INIT moves to START, START plays the
		// intro clips, and READYUPDATE turns the camera on.
		this.HelpCamera.enabled = false;
		// The request goes out before the first Update, and Block(true) shows the loading
		// indicator until OnOk or OnError replies.
		this.RequestInfo();
		if (this.curHelpItem != null)
		{
			NvGlobalFunc.SetCheckSpriteList(this.curHelpItem.BGSprite, true);
		}
	}

	private void Update()
	{
		switch (this.curState)
		{
		case UIHelpManager.Help_State.STATE_INIT:
			this.curState = UIHelpManager.Help_State.STATE_START;
			break;
		case UIHelpManager.Help_State.STATE_START:
			if (this.UIAnimate != null)
			{
				this.UIAnimate.Play("itemdialog_in");
			}
			if (this.UIAnimate1 != null)
			{
				this.UIAnimate1.Play("itemdialog_in");
			}
			if (this.UIAnimate2 != null)
			{
				this.UIAnimate2.Play("itemdialog_in");
			}
			this.curState = UIHelpManager.Help_State.STATE_READYUPDATE;
			break;
		case UIHelpManager.Help_State.STATE_READYUPDATE:
			this.HelpCamera.enabled = true;
			this.curState = UIHelpManager.Help_State.STATE_UPDATE;
			break;
		case UIHelpManager.Help_State.STATE_UPDATETOEND:
			// Polled every frame until the outro clip on UIAnimate stops; moving to STATE_END
			// makes the teardown run only once.
			if (!this.UIAnimate.isPlaying && this.UIRootGameObject != null)
			{
				Utility.SetMenuBarVisible(true);
				UnityEngine.Object.Destroy(this.UIRootGameObject);
				// The texture and material are read before the atlas is cleared, so they can still
				// be unloaded after the sprite lets go of them.
				Texture spriteMaterial = this.HelpSprite.atlas.spriteMaterial.mainTexture;
				Material spriteMaterial2 = this.HelpSprite.atlas.spriteMaterial;
				this.HelpSprite.atlas = null;
				Resources.UnloadAsset(spriteMaterial2);
				Resources.UnloadAsset(spriteMaterial);
				this.curState = UIHelpManager.Help_State.STATE_END;
			}
			break;
		}
	}

	/// <summary>
	/// Only starts the outro; the teardown itself happens in the STATE_UPDATETOEND case of Update.
	/// </summary>
	private void on_Btn_Close()
	{
		if (this.UIAnimate != null)
		{
			this.UIAnimate.Play("itemdialog_out");
		}
		if (this.UIAnimate1 != null)
		{
			this.UIAnimate1.Play("itemdialog_out");
		}
		if (this.UIAnimate2 != null)
		{
			this.UIAnimate2.Play("itemdialog_out");
		}
		this.curState = UIHelpManager.Help_State.STATE_UPDATETOEND;
	}

	private void RequestInfo()
	{
		this.Block(true);
		NetworkUtils.NetworkArgument arg = new NetworkUtils.NetworkArgument();
		NvNetworkHandler.getInstance().postCommand(120001u, arg, new NetworkUtils.NetworkGenericCallback(this.OnOk), new NetworkUtils.NetworkGenericErrorCallback(this.OnError), true);
	}

	private void OnOk(uint msgId, object obj, object userObj)
	{
		// Released for any reply; opening a topic below sets the block again through
		// ProgressButton.
		this.Block(false);
		if (msgId == 120001u)
		{
			MsgBase msgBase = obj as MsgBase;
			if (msgBase.success == 1)
			{
				this.HelpInfo = (obj as MsgHelpInfo);
				HelpSystem helpSystem = Singlton.getInstance("HelpSystem") as HelpSystem;
				if (helpSystem != null)
				{
					// A non-hunter opens StartGameobject's topic, while a hunter opens
					// HuntGameobject's topic and has the list scrolled to its end after 0.3 s.
					if (!helpSystem.isHunter)
					{
						if (this.StartGameobject != null)
						{
							this.OnClickButton(this.StartGameobject);
						}
					}
					else if (this.HuntGameobject != null)
					{
						this.OnClickButton(this.HuntGameobject);
						base.StartCoroutine(this.Scroll());
					}
				}
			}
			else if (msgBase.success == 0)
			{
				// On a failure reply no topic is opened and the dialog stays empty.
				MsgError msgInfo = obj as MsgError;
			}
		}
	}

	private void OnError(uint msgId, object obj, object userObj)
	{
		this.Block(false);
	}

	private IEnumerator DownLoadPic(UIHelpManager.SendLoadPicItem item)
	{
		// The local cached PNG is tried first. If it fails, the file is fetched from base_url and
		// written into the local Help folder, so later opens read it from disk.
		WWW www = new WWW("file://" + AssetConst.LOCAL_FILE_PATH + "Help/" + item.name + ".png");
		yield return www;
		if (www.error == null)
		{
			Texture2D texture = www.texture;
			this.picList.Add(texture);
			// Width is capped at 512 but height is not, so an 800x300 image is scaled to 512x300.
			// The label then sits 5 units below the picture's lower edge: a picture at y=0 with
			// height 300 puts the label at 0-150-5 = -155.
			float newX = (float)texture.width;
			if (newX > 512f)
			{
				newX = 512f;
			}
			item.itme.gameObject.transform.localScale = new Vector3(newX, (float)texture.height, item.itme.gameObject.transform.localScale.z);
			item.itme.mainTexture = texture;
			item.label.gameObject.transform.localPosition = new Vector3(item.label.gameObject.transform.localPosition.x, item.itme.gameObject.transform.localPosition.y - item.itme.gameObject.transform.localScale.y / 2f - 5f, item.label.gameObject.transform.localPosition.z);
		}
		else
		{
			WWW wWW = new WWW(this.HelpInfo.base_url + item.name + ".png");
			yield return wWW;
			if (wWW.error == null)
			{
				Texture2D texture = wWW.texture;
				this.picList.Add(texture);
				if (item.itme != null)
				{
					float newX = (float)texture.width;
					if (newX > 512f)
					{
						newX = 512f;
					}
					item.itme.gameObject.transform.localScale = new Vector3(newX, (float)texture.height, item.itme.gameObject.transform.localScale.z);
					item.itme.mainTexture = texture;
					item.label.gameObject.transform.localPosition = new Vector3(item.label.gameObject.transform.localPosition.x, item.itme.gameObject.transform.localPosition.y - item.itme.gameObject.transform.localScale.y / 2f - 5f, item.label.gameObject.transform.localPosition.z);
				}
				byte[] bytes = texture.EncodeToPNG();
				string text = AssetConst.LOCAL_FILE_PATH + "Help/";
				DirectoryInfo directoryInfo = new DirectoryInfo(text);
				if (!directoryInfo.Exists)
				{
					Directory.CreateDirectory(text);
				}
				File.WriteAllBytes(text + item.name + ".png", bytes);
			}
		}
		// Runs after both success and failure, so a picture that cannot be loaded still counts
		// down.
		this.counter--;
		if (this.counter <= 0)
		{
			this.ContentList.Reposition();
			this.counter = 0;
			this.Block(false);
		}
	}

	private void OnClickButton(GameObject obj)
	{
		// Textures from the previous topic are destroyed before any new ones load.
		foreach (Texture2D texture2D in this.picList)
		{
			UnityEngine.Object.Destroy(texture2D);
		}
		// With no topics from the server, the click does nothing and the highlight stays on the
		// old item.
		if (this.HelpInfo.list == null || this.HelpInfo.list.Count <= 0)
		{
			return;
		}
		if (this.curHelpItem != null)
		{
			NvGlobalFunc.SetCheckSpriteList(this.curHelpItem.BGSprite, false);
		}
		this.curHelpItem = obj.GetComponent<UIHelpItem>();
		if (this.curHelpItem != null)
		{
			NvGlobalFunc.SetCheckSpriteList(this.curHelpItem.BGSprite, true);
		}
		string name;
		// Names not listed here move the highlight but load no topic.
		switch (name = obj.name)
		{
		case "NewRoleBrief":
			this.ProgressButton("620001");
			break;
		case "Ninjia":
			this.ProgressButton("620002");
			break;
		case "NinjiaAbility":
			this.ProgressButton("620003");
			break;
		case "Equipment":
			this.ProgressButton("620004");
			break;
		case "GoldAnimal":
			this.ProgressButton("620005");
			break;
		case "Grob":
			this.ProgressButton("620006");
			break;
		case "Practice":
			this.ProgressButton("620007");
			break;
		case "AttackBoss":
			this.ProgressButton("620008");
			break;
		case "SpecialPractice":
			this.ProgressButton("620009");
			break;
		case "MoneyTree":
			this.ProgressButton("620010");
			break;
		case "Task":
			this.ProgressButton("620011");
			break;
		case "BattlePlace":
			this.ProgressButton("620012");
			break;
		case "Friend":
			this.ProgressButton("620013");
			break;
		case "Sociaty":
			this.ProgressButton("620014");
			break;
		case "Hunter":
			this.ProgressButton("620015");
			break;
		}
	}

	private void ProgressButton(string id)
	{
		// The block is held for the whole rebuild, and this method releases it at the end only if
		// no downloads were started.
		this.Block(true);
		List<int> list = null;
		if (this.HelpInfo != null)
		{
			// Linear key scan; an id that is not present leaves list null, so the rows are not
			// touched.
			foreach (string current in this.HelpInfo.list.Keys)
			{
				if (current == id)
				{
					list = this.HelpInfo.list[current].detail;
					break;
				}
			}
		}
		if (list != null)
		{
			// The table rows are grown from the TempleForContent template or trimmed so there is
			// one row per picture id.
			if (this.ContentList.children.Count < list.Count)
			{
				int missing = list.Count - this.ContentList.children.Count;
				for (int i = 0; i < missing; i++)
				{
					GameObject gameObject = (GameObject)Utility.Instantiate(this.TempleForContent);
					gameObject.transform.parent = this.ContentList.gameObject.transform;
					gameObject.transform.localPosition = Vector3.zero;
					gameObject.transform.localScale = Vector3.one;
					this.objList.Add(gameObject);
				}
			}
			else if (this.ContentList.children.Count > list.Count)
			{
				for (int j = 0; j < this.ContentList.children.Count - list.Count; j++)
				{
					NGUITools.Destroy(this.objList[j]);
				}
				// Rows are removed from the front of objList, matching the objects destroyed just
				// above.
				this.objList.RemoveRange(0, this.ContentList.children.Count - list.Count);
			}
			// The table is laid out before children[i] is indexed and pictures are assigned to the
			// rows.
			this.ContentList.repositionNow = true;
			this.ContentList.Reposition();
			for (int i = 0; i < list.Count; i++)
			{
				GameObject gameObject2 = this.ContentList.children[i].gameObject;
				UIHelpContent component = gameObject2.GetComponent<UIHelpContent>();
				if (component != null)
				{
					UIHelpManager.SendLoadPicItem item = new UIHelpManager.SendLoadPicItem
					{
						name = list[i].ToString(),
						itme = component.ItemSprite,
						label = component.ItemLabel
					};
					// A transparent placeholder is shown until the picture arrives.
					item.itme.mainTexture = CommonUITexture.TransparentTex;
					// Incremented before the coroutine starts, so the count covers every load that
					// is still running.
					this.counter++;
					base.StartCoroutine("DownLoadPic", item);
					// The description is looked up in dict with the same id string used as the
					// picture name.
					component.ItemLabel.text = this.HelpInfo.dict[list[i].ToString()].description;
				}
			}
			this.ContentList.repositionNow = true;
			this.ContentList.Reposition();
			// Each newly opened topic starts scrolled to the top.
			this.ContentPannel.verticalScrollBar.scrollValue = 0f;
		}
		// Covers an unknown id, an empty detail list, or rows without a UIHelpContent, where no
		// download would ever release the block.
		if (this.counter <= 0)
		{
			this.counter = 0;
			this.Block(false);
		}
	}

	private IEnumerator Scroll()
	{
		// After 0.3 s, listBar is moved to its end value of 1.
		yield return new WaitForSeconds(0.3f);
		this.listBar.scrollValue = 1f;
		yield break;
	}

	/// <summary>
	/// Sets the shared NvCommonUIManager's request flag, loading indicator and baffle together, so
	/// all three turn on and off as one.
	/// </summary>
	private void Block(bool flag)
	{
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).m_IsRequestingPlatform = flag;
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(flag, false);
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).EnableBaffle(flag);
	}

	private void OnDestroy()
	{
		NvGlobalFunc.SetLockLitTime();
	}
}
