/*
 * Drives a full-screen fade as a per-frame state machine: FadeIn or FadeOut records time, colors,
 * text and a callback, and Update starts the matching tweens on the next frame. Each tween's
 * finish message advances the state, so a fade in with text goes FADEIN, FADEIN_WAIT, SHOWTEXT,
 * SHOWTEXT_WAIT, FADEWAIT, and a fade out goes FADEOUT, FADEOUT_WAIT, FINISH. The callback object
 * is messaged when the fade in ends and again when the fade out ends. The object survives scene
 * loads and is deactivated after each fade out.
 */
using UnityEngine;

public class FadeController : MonoBehaviour {
    public enum E_STATE
    {
        E_STATE_INIT = 0,
        E_STATE_FADEIN,
        E_STATE_FADEIN_WAIT,
        E_STATE_FADEWAIT,
        E_STATE_SHOWTEXT,
        E_STATE_SHOWTEXT_WAIT,
        E_STATE_FADEOUT,
        E_STATE_FADEOUT_WAIT,
        E_STATE_FINISH,
    }

    public enum E_TYPE
    {
        E_BLACK = 0,
        E_WHITE
    }

    private E_TYPE meType = E_TYPE.E_BLACK;
	public E_STATE meState =  E_STATE.E_STATE_INIT;


	
	public UISprite mFadeSpr = null;
	public UILabel mText = null;
	
	private bool mbShowTest = false;
	private float mfFadeTime = 0.0f;

    /// <summary>
    /// Callback target; kept only when msCBFunc is non-empty, and then messaged with this
    /// controller's GameObject as argument.
    /// </summary>
    private GameObject mCBObj = null;
    private string msCBFunc = string.Empty;
	
    private void Awake()
    {
        // Kept across scene loads, so a fade begun before a load can finish after it.
        GameObject.DontDestroyOnLoad(this.gameObject);        
    }
	
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		switch(meState)
		{
		  case E_STATE.E_STATE_FADEIN:
			 SetFadeSprite();
			 FadeInState();
		     // Moves on at once; only FadeInFinish, called by the tween, leaves FADEIN_WAIT.
		     meState = E_STATE.E_STATE_FADEIN_WAIT;
		     break;
		     
		  case E_STATE.E_STATE_FADEIN_WAIT:
		  	 break;
		  case E_STATE.E_STATE_FADEWAIT:
		  	 break;     
		  	 
		  case E_STATE.E_STATE_SHOWTEXT:
		  	 ShowText();
		  	 break;
		  case E_STATE.E_STATE_SHOWTEXT_WAIT:
		  	 break;     
		  	 
		  case E_STATE.E_STATE_FADEOUT:
		  	 FadeOutState();
		  	 break;
		  case E_STATE.E_STATE_FADEOUT_WAIT:
		  	 break;        
		  
		  default:
		  	break;	 
		}
	}
	
	private void SetFadeSprite()
	{
		if(meType == E_TYPE.E_BLACK)
		{
			mFadeSpr.color = Color.black;
			mText.color = Color.white;
		}else if(meType == E_TYPE.E_WHITE){
			mFadeSpr.color = Color.white;
			mText.color = Color.black;
		}
		
		// Both start fully transparent, so the fade in tweens alpha from 0 to 1.
		mFadeSpr.alpha = 0.0f;
		mText.alpha = 0.0f;
	}
	
	private void FadeInState()
	{
		UITweener sprTween = TweenColor.Begin(mFadeSpr.gameObject,
                                              mfFadeTime, 
                                              new Color(mFadeSpr.color.r, mFadeSpr.color.g, mFadeSpr.color.b, 1f));
		sprTween.method = UITweener.Method.EaseInOut;
        // NGUI sends this method name to eventReceiver when the tween ends, passing the tweener.
        sprTween.callWhenFinished = "FadeInFinish";
        sprTween.eventReceiver = this.gameObject;
	}
	
	private void FadeInFinish(UITweener uit)
	{
		if(mbShowTest)
		{
			mText.gameObject.SetActiveRecursively(true);
			meState = E_STATE.E_STATE_SHOWTEXT;
		}else{
			meState = E_STATE.E_STATE_FADEWAIT;
		}
		
        GameObject.Destroy(uit);   
        // The callback fires here, when the screen is covered and before any text fades in;
        // IsFadeWait turns true only after the text as well.
        SendMessage();
	}
	
	private void ShowText()
	{
		UITweener textTween = TweenColor.Begin(mText.gameObject,
                                               mfFadeTime,
                                               new Color(mText.color.r, mText.color.g, mText.color.b, 1f));
        textTween.callWhenFinished = "TextInFinish";
        textTween.method = UITweener.Method.EaseInOut;
		textTween.eventReceiver = this.gameObject;
		
		meState = E_STATE.E_STATE_SHOWTEXT_WAIT;
	}
	
	private void TextInFinish(UITweener uit)
	{
        GameObject.Destroy(uit);
		meState = E_STATE.E_STATE_FADEWAIT;
	}
	
	private void FadeOutState()
	{
		UITweener sprTween = TweenColor.Begin(mFadeSpr.gameObject,
                                              mfFadeTime, 
                                              new Color(mFadeSpr.color.r, mFadeSpr.color.g, mFadeSpr.color.b, 0f));
        sprTween.callWhenFinished = "FadeOutFinish";
		sprTween.method = UITweener.Method.EaseInOut;
        sprTween.eventReceiver = this.gameObject;        
        
        if(mbShowTest)
        {
         	// The text fades out in half the screen's time, e.g. 0.5 s against 1 s, so it is gone
         	// before the screen clears.
         	UITweener textTween = TweenColor.Begin(mText.gameObject,
                                                   mfFadeTime * 0.5f,
                                                   new Color(mText.color.r, mText.color.g, mText.color.b, 0f));
            textTween.callWhenFinished = "TextOutFinish";
        	textTween.method = UITweener.Method.EaseInOut;
		    textTween.eventReceiver = this.gameObject;
        }
        		
		meState = E_STATE.E_STATE_FADEOUT_WAIT;
	}
	
	private void TextOutFinish(UITweener uit)
	{
		mText.gameObject.SetActiveRecursively(false);
        GameObject.Destroy(uit);    
	}
	
	private void FadeOutFinish(UITweener uit)
	{
		SendMessage();
		
		// Deactivating the object also stops Update until the next FadeIn reactivates it.
		gameObject.SetActiveRecursively(false);
		meState = E_STATE.E_STATE_FINISH;
       GameObject.Destroy(uit);        
	}
	
	private string Text
	{
		get
		{
			return mText.text;
		}
		
		set
		{
			mText.text = value;
		}
	}
	
	private void EnableText(bool bVisible)
	{
		mbShowTest = bVisible;
	}
	
	public void FadeIn(
		float fTime, 
        E_TYPE type = E_TYPE.E_BLACK, 
        string text = "",
        GameObject cbObj = null,
        string cbFunc = ""
	)
	{
		mfFadeTime = fTime;
		meType = type;
		
		Text = text;
		// An empty text disables the text phase, so FadeInFinish goes straight to FADEWAIT.
		if(string.IsNullOrEmpty(Text))
		{
		   EnableText(false);	
		}else{
			EnableText(true);
		}
        
        mCBObj = cbObj;
        if(mCBObj != null)
        {
            msCBFunc = cbFunc;
            // A target without a function name is dropped with a warning, so no message is sent.
            if(string.IsNullOrEmpty(msCBFunc))
            {
                mCBObj = null;
                Debug.LogWarning("You can't call empty function");
            }
        }
		
		gameObject.SetActiveRecursively(true);
		mFadeSpr.gameObject.SetActiveRecursively(true);
		mText.gameObject.SetActiveRecursively(false);
		
		meState = E_STATE.E_STATE_FADEIN;
	}
	
	public void FadeOut(
		float fTime,
        GameObject cbObj = null,
        string cbFunc = ""
	)
	{
		mfFadeTime = fTime;
        
        mCBObj = cbObj;
        if(mCBObj != null)
        {
            msCBFunc = cbFunc;
            if(string.IsNullOrEmpty(msCBFunc))
            {
                mCBObj = null;
                Debug.LogWarning("You can't call empty function");
            }
        }        
        		
		// Unlike FadeIn, keeps the current colors, type and text and tweens from the current
		// alpha.
		meState = E_STATE.E_STATE_FADEOUT;
	}
	
	public bool IsFadeWait()
	{
		return (meState == E_STATE.E_STATE_FADEWAIT);
	}

    private void SendMessage()
    {
        // DontRequireReceiver means a target without the named method is ignored rather than
        // raising an error.
        if((mCBObj != null)
            && (!string.IsNullOrEmpty(msCBFunc)) )
        {
            mCBObj.SendMessage(msCBFunc, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
