/*
 * A MonoBehaviour share panel that owns one WeiboShare for its lifetime: Awake creates and
 * initializes it, and OnDestroy tears it down. OnOpen shows the panel's widgets, stores the text
 * to post and plays the intro animation. A share button first asks for confirmation in a yes/no
 * message box showing that text, and disables the panel's buttons. A YES answer hands WeiboShare
 * the text and three callbacks. The callbacks re-enable the buttons when authorization or sending
 * finishes, and on Android a Tencent authorization start closes the panel instead.
 */
using UnityEngine;

public class WeiboFrame : MonoBehaviour {
	private WeiboShare		ws;
	
	
	void Awake()
	{
		// Init subscribes the instance to EventManager share events, so it must stay paired with
		// the Destroy call in OnDestroy.
		ws = new WeiboShare();
	    ws.Init();
		
		// Cached once here; both share methods call it without a null check, so this lookup must
		// succeed before any share button is used.
		mCommonUIManager = Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager;
	}
	
	void OnDestroy()
	{
		ws.Destroy();
		ws = null;
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	//-------------------------------------------
	// Weibo Frame
	//-------------------------------------------
	private NvCommonUIManager mCommonUIManager = null;
	/// <summary>
	/// Written only through the WeiboString setter, which OnOpen calls; it is both the confirmation
	/// text and the posted content, and stays null if OnOpen never ran.
	/// </summary>
	private string 	mWeiboString = null;
	
	public string WeiboString
	{
		set{ mWeiboString = value; }
	}
	
	public GameObject mBlock = null;
	
	public UIButton mBtnSina;
	public UIButton mBtnTencent;
	public GameObject mBtnClose;
	
	public void OnClose()
	{
		gameObject.animation.Play("common_out");
		if( mBlock )
		{
			mBlock.active = false;
			mBlock.transform.collider.enabled = false;
		}
	}
	
	public void CloseImme()
	{
		// Hides every widget under this panel without playing the out animation; the Tencent
		// auth-start callback on Android also calls it.
		Utility.enumWidgets(
			transform
			,new Utility.widgetCallback(this.setWeiboVisibleCallback)
			,(object)false
		);
	}
	
	public void OnOpen(string str)
	{
		Utility.enumWidgets(
			transform
			,new Utility.widgetCallback(this.setWeiboVisibleCallback)
			,(object)true
		);
		
		WeiboString = str;
		gameObject.animation.Play("common_in");
	}
	
	public void WeiboOauthSina()
	{
		if ( ws != null )
		{
			ws.WeiboOauthSina();
		}
	}
	
	public void WeiboOauthTencent()
	{
		if ( ws != null )
		{
			ws.WeiboOauthTencent();
		}
	}
	
	public void WeiboShareSina()
	{
		// Buttons are disabled right after the box is requested, so a second share cannot start
		// while the question or the post is pending; the handler re-enables them on any answer but
		// YES.
		mCommonUIManager.showMessageBox( 
			mWeiboString, 
			string.Empty, 
			NvMessageBox.EMessageBoxStyle.eStyle_YesNo, 
			__OnWeiboShareSina,
			true,
			true,
			null,
			null,
			true
		);
		
		__enable_btn(false);
	}
	
	public void WeiboShareTencent()
	{
		mCommonUIManager.showMessageBox( 
			mWeiboString, 
			string.Empty, 
			NvMessageBox.EMessageBoxStyle.eStyle_YesNo, 
			__OnWeiboShareTencent,
			true,
			true,
			null,
			null,
			true
		);
		
		__enable_btn(false);
	}
	
	private void __OnWeiboShareSina(int result, object userContext)
	{
		if( result == 3 )	// YES
		{
			if ( ws != null )
			{
				// Order matters: WeiboShare reads index 0 as auth start, 1 as auth over and 2 as
				// send over.
				WeiboShare.OnWeiboCallBack[] cb = new WeiboShare.OnWeiboCallBack[3];
				cb[0]=__OnAuthStatCallBack;
				cb[1]=__OnAuthOverCallBack;
				cb[2]=__OnSendOverCallBack;
				ws.WeiboShareSina( mWeiboString, cb );
			}
		}
		else
		{
			__enable_btn(true);
		}
	}
	
	private void __OnWeiboShareTencent(int result, object userContext)
	{
		if( result == 3 )	// YES
		{
			if ( ws != null )
			{
				WeiboShare.OnWeiboCallBack[] cb = new WeiboShare.OnWeiboCallBack[3];
				cb[0]=__OnAuthStatCallBack;
				cb[1]=__OnAuthOverCallBack;
				cb[2]=__OnSendOverCallBack;
				ws.WeiboShareTencent( mWeiboString, cb );
			}
		}
		else
		{
			__enable_btn(true);
		}
	}
	
	private void __OnAuthStatCallBack(WeiboShareKind kind)
	{
		Utility.DebugLog("__OnAuthStatCallBack");
		// Only Android reacts: Tencent closes the panel at once, while Sina just re-enables the
		// buttons; other platforms change nothing here.
		if(Application.platform == RuntimePlatform.Android)
		{
			if( kind == WeiboShareKind.Tencent )
			{
				CloseImme();
			}
			else if( kind == WeiboShareKind.Sina )
			{
				__enable_btn(true);
			}
		}
	}
	
	private void __OnAuthOverCallBack(WeiboShareKind kind)
	{
		Utility.DebugLog("__OnAuthOverCallBack");
		__enable_btn(true);
	}
	
	private void __OnSendOverCallBack(WeiboShareKind kind)
	{
		Utility.DebugLog("__OnSendOverCallBack");
		__enable_btn(true);
	}
	
	//-----------------------------------------------------
	private bool setWeiboVisibleCallback(Transform tr, object args)
	{
		// args is the boxed bool that OnOpen or CloseImme passes; any other type would throw
		// InvalidCastException.
		bool act = (bool)args;
		
		//DEBUG CHANGE
		if(tr.gameObject.name == "DEBUGSinaAuth" )
		{
			return true;
		}
		
		//DEBUG CHANGE
		if(tr.gameObject.name == "DEBUGTencentAuth" )
		{
			return true;
		}
		
		// Widgets with an NvUIBase toggle through setVisible and return true; others have their
		// collider and active flag set directly and return false.
		NvUIBase nubase = tr.GetComponent<NvUIBase>();
		if( nubase != null )
		{
			nubase.setVisible(act);
			return true;
		}
		
		if( tr.collider != null )
		{
			tr.collider.enabled = act;
		}
		
		tr.gameObject.active = act;
		
		return false;
	}
	
	private void __enable_btn(bool enabled)
	{
		// Unity's bool conversion skips unassigned or destroyed buttons; each assigned button is
		// expected to have a collider.
		if(mBtnSina)
		{
			mBtnSina.transform.collider.enabled = enabled;
		}
		if(mBtnTencent)
		{
			mBtnTencent.transform.collider.enabled = enabled;
		}
		if(mBtnClose)
		{
			mBtnClose.transform.collider.enabled = enabled;
		}
	}
}
