/*
 * Runs the first-launch download screen. Awake loads the slideshow pictures and builds one
 * checkbox per picture, and Start shows the first picture and the download size. Swipes or arrow
 * buttons move through the pictures with a fade. The begin button checks for a loader error, free
 * storage and mobile data before starting the pre-download through AssetBundleLoader. Per-asset
 * callbacks move the progress bar, with Update redrawing it once per frame. The end callback
 * either moves to TitleScene or offers a retry, and a declined dialog quits the game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class UIDownloadManager : MonoBehaviour {
	/// <summary>
	/// Number of slideshow pictures and of checkboxes; picture 1 is the texture already on
	/// textureBox and pictures 2..PIC_COUNT are loaded from PIC_PATH.
	/// </summary>
	static readonly int PIC_COUNT = 6;
	static readonly string PIC_PATH = "UI Prefabs/DownloadPic/";
	static readonly float FADE_TIME = 0.5f;
	/// <summary>
	/// The bar is split into this many quarters; each quarter passed triggers one smoke swap of the
	/// thumb mark.
	/// </summary>
	static readonly int BAR_STEP_COUNT = 4;
	static readonly string[] BAR_MAKE_LIST = new string[]{"qu","yu","hou"};
	/// <summary>
	/// After more than this many failed assets (the 6th failure), the loader is told to stop
	/// waiting, and only once per run.
	/// </summary>
	static readonly int ERROR_NOTIFY_COUNT = 5;
	public PackedSprite smokePrefab;
	public Camera fingerCamera;
	public GameObject fingerObject;
	public UILabel ntfCountLabel;
	public UICheckbox checkBoxCenter;
	public UICheckbox checkBoxLeft;
	public UICheckbox checkBoxRight;
	public UITexture textureBox;
	
	public GameObject barPart;
	public GameObject btnPart;
	public GameObject endPart;
	public UIButton btnRight;
	public UIButton btnLeft;
	public UISlider bar;
	public UILabel label;
	public UISprite markRotation;
	public UISprite markPic;
	
	
	
	List<GameObject> list;
	
	int loadCount = 0;
	int currCount = 0;
	int currIndex = -1;
	
	GameObject smokeEfx = null;
	int currStep = 1;
	/// <summary>
	/// Key is the zero-based slide index; a key stays missing until its asynchronous load succeeds,
	/// and Select skips such slides.
	/// </summary>
	public Dictionary<int,Texture> showPic = new Dictionary<int, Texture>();
	
	int errorCount = 0;
	bool showErrorOnce = false;
	bool bLoading = false;
	/// <summary>
	/// Set by load callbacks and consumed in Update so the bar and label are rewritten at most once
	/// per frame.
	/// </summary>
	bool bBarDirty = false;
	void Awake()
	{
		AssetBundleLoader loader = Singlton.getInstance("AssetBundleLoader") as AssetBundleLoader;
		loader.FakeInit();
		
		// Keeps the scene's own texture as slide 0 and clears the box so the first fade-in starts
		// from transparent.
		showPic[0] = textureBox.mainTexture;
		textureBox.mainTexture = CommonUITexture.TransparentTex;
		for(int i =2;i <= PIC_COUNT;i++)
		{
			// Names are zero-padded, e.g. i=2 gives "02"; the index travels as ExArg and is stored
			// at ExArg-1, so file 02 becomes slide 1.
			loader.LoadSingleAsset(PIC_PATH + string.Format("{0:D2}",i),
									delegate(object obj,AssetLoadHandle h,bool isError)
									{
										if(!isError)
											showPic[(int)h.ExArg-1] = obj as Texture;
										else
											Utility.DebugLogError(" load download picture error:" + PIC_PATH + h.ExArg.ToString());
									},
									i);
		}
		
		CreateCheckBox(PIC_COUNT);
		
		// Music starts here only on WiFi; BeginPreLoad starts it for other networks once the
		// download begins.
		if(Utility.GetNetworkEnvironment() == Utility.E_NETWORK_ENV.E_NETENV_WIFI)
		{
			NvSoundController sControl = Singlton.getInstance("NvSoundController") as NvSoundController;
			sControl.PlayBgm("bgm_title",0.2f,0.5f);
		}
	}
	
	// Use this for initialization
	void Start () {
		// Awake has already stored slide 0, so this fades in the original picture.
		Select(0);
		
		AssetBundleLoader loader = Singlton.getInstance("AssetBundleLoader") as AssetBundleLoader;
		
		// show text
		try{
			NvLocalizationManager locMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
			ntfCountLabel.text = string.Format(locMgr.GetValue("DownloadNotice"),GetShowSize(loader.GetPreLoadSize()));
		}
		catch(System.Exception e)
		{
			// If the localized pattern is missing or fails to format, the raw size and the
			// exception text are shown instead.
			ntfCountLabel.text = "load files count:" + GetShowSize(loader.GetPreLoadSize()) + "  except:"+e.ToString();
		}
		
		ShowBegin();
	}
	
	void Update()
	{
		if(bBarDirty)
		{
			bBarDirty = false;
			bar.sliderValue = (float)currCount/(float)loadCount;
			string First = currCount+"/"+loadCount;
			string second = (int)(((float)currCount/(float)loadCount)*100) +"%";
			NvLocalizationManager locMgr = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
			string textpat = locMgr.GetValue("DownloadCountText");
			label.text = string.Format(textpat,First,second);
		}
	}
	
	void OnEnable() {
		FingerGestures.OnSwipe += OnFingerSwipe;
	}
	
	void OnDisable() {
		FingerGestures.OnSwipe -= OnFingerSwipe;
	}
	
	public GameObject PickObject( Vector2 screenPos )
    {
        Ray ray = this.fingerCamera.ScreenPointToRay( screenPos );
        RaycastHit hit;

        if( Physics.Raycast( ray, out hit ) )
            return hit.collider.gameObject;

        return null;
    }
	
	/// <summary>
	/// Uses the largest unit whose count is at least 2. For example, 1.5 GiB gives 1 for
	/// &gt;&gt;30, which is not greater than 1, so it falls through to 1536M.
	/// </summary>
	static string GetShowSize(long showSize)
	{
		if(showSize >> 30 > 1)
			return (showSize >> 30) + "G";
		if(showSize >> 20 > 1)
			return (showSize >> 20) + "M";
		if(showSize >> 10 > 1)
			return (showSize >> 10) + "K";
		return showSize + "B";
	}
	
	void OnFingerSwipe( Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity )
    {
		if(direction == FingerGestures.SwipeDirection.Left)
		{
			Select(currIndex+1);
		}
		else if(direction == FingerGestures.SwipeDirection.Right)
		{
			Select(currIndex-1);
		}
		
    }
	
	
	void CreateCheckBox(int checkCount)
	{
		list = new List<GameObject>();
		
		// Distance between neighbouring boxes, taken from the scene layout before any box is
		// moved.
		float offset = checkBoxLeft.transform.localPosition.x - checkBoxCenter.transform.localPosition.x;
		
		// Captured before the loop, because the center box itself is repositioned when i is 1.
		Vector3 cPos = checkBoxCenter.transform.localPosition;
		
		Vector3 cScale = checkBoxCenter.transform.localScale;
		for(int i =0;i < checkCount;i++)
		{
			GameObject obj = null;
			if(i == 0)
			{
				obj = checkBoxLeft.gameObject;
				list.Add(obj);
			}
			else if(i == 1)
			{
				obj = checkBoxCenter.gameObject;
				list.Add(obj);
			}
			else if(i == 2)
			{
				obj = checkBoxRight.gameObject;
				list.Add(obj);
			}
			else
			{
				// Boxes beyond the three placed in the scene are clones of the center box under
				// the same parent.
				obj = GameObject.Instantiate(checkBoxCenter.gameObject) as GameObject;
				obj.transform.parent = checkBoxCenter.transform.parent;
				obj.transform.localScale = cScale;
				list.Add(obj);
			}
			// Centres the row on the original center position. With 6 boxes and offset -100, i=0
			// lands at cPos.x-250 and i=5 at cPos.x+250.
			obj.transform.localPosition = new Vector3(cPos.x - offset *(i - (checkCount -1)*0.5f),cPos.y,cPos.z);
			
			UICheckbox check = obj.GetComponent<UICheckbox>();
			check.name = "checkBox"+i;
			check.isChecked = false;
		}
	}
	
	void Select(int selectIndex)
	{
		// Wraps in both directions: -1 becomes the last index, and Count becomes 0 through the
		// modulo.
		selectIndex = ((selectIndex < 0)?(list.Count -1):selectIndex);
		selectIndex %= list.Count;
		
		if(selectIndex == currIndex)
			return;
		
		// Slides whose picture has not finished loading (or failed) cannot be selected, and
		// currIndex stays unchanged.
		if(!showPic.ContainsKey(selectIndex) || showPic[selectIndex] == null)
			return;
		
		currIndex = selectIndex;
	
		for(int i =0;i < list.Count;i++)
		{
			if(i == selectIndex)
				list[i].GetComponent<UICheckbox>().isChecked = true;
			else
				list[i].GetComponent<UICheckbox>().isChecked = false;
		}
		
		// Started by name so that this string-based stop can cancel a fade still running, which
		// keeps two fades from fighting over the alpha.
		StopCoroutine("ChangeTexture");
		StartCoroutine("ChangeTexture",selectIndex);
	}
	
	
	#region ChangeTexture
	/// <summary>
	/// Fades out at 1/FADE_TIME alpha per second (0.5 s for a full fade), swaps in the texture at
	/// alpha 0, then fades back to 1.
	/// </summary>
	IEnumerator ChangeTexture(int index)
	{
		float currAlpha = textureBox.color.a;
		while(currAlpha !=0)
		{
			currAlpha = Mathf.Max(0,currAlpha - 1/FADE_TIME * Time.deltaTime);
			Color newColor = textureBox.color;
			newColor.a =currAlpha;
			textureBox.color = newColor;
			yield return null;
		}
		textureBox.mainTexture = showPic[index];
		while(currAlpha !=1)
		{
			currAlpha = Mathf.Min(1,currAlpha + 1/FADE_TIME * Time.deltaTime);
			Color newColor = textureBox.color;
			newColor.a =currAlpha;
			textureBox.color = newColor;
			yield return null;
		}
	}
	#endregion
	
	#region smokeEffect
	void BeginSmokeChange(int index)
	{
		// The mark is hidden while the smoke plays and is reshown with its new sprite when the
		// animation completes.
		UISprite mark = bar.thumb.FindChild("Sprite (qu)").GetComponent<UISprite>();
		if(mark == null)
			return;
		mark.gameObject.SetActive(false);
		if(smokeEfx != null)
			GameObject.Destroy(smokeEfx);
		// A smoke still playing from an earlier step is destroyed first; z -5 places the new one
		// in front of the mark.
		smokeEfx = GameObject.Instantiate(smokePrefab.gameObject) as GameObject;
		smokeEfx.transform.parent = mark.transform.parent;
		smokeEfx.transform.localPosition = mark.transform.localPosition + new Vector3(0,0,-5);
		
		smokeEfx.GetComponent<PackedSprite>().SetAnimCompleteDelegate(delegate(SpriteBase sprite)
						{
				mark.gameObject.SetActive(true);
				// The step cycles through BAR_MAKE_LIST, e.g. step 2 picks index 2 and step 4
				// picks index 1.
				mark.spriteName = BAR_MAKE_LIST[index%BAR_MAKE_LIST.Length];
							if(smokeEfx != null)
							{
								GameObject.Destroy(smokeEfx);
							}
		});
	}
	#endregion
	
	void OnTest()
	{
		Debug.LogError("====OnTest");
	}
	
	#region click
	void OnBeginClick(UnityEngine.Object obj)
	{
		AssetBundleLoader loader = Singlton.getInstance("AssetBundleLoader") as AssetBundleLoader;
		// After a loader start-up failure, the notice is replaced and a retry is requested instead
		// of downloading.
		if(loader.bInitError)
		{
			NvLocalizationManager loc = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
			ntfCountLabel.text = loc.GetValue("DownloadNetError");
			loader.Retry();
			return;
		}
		// The pre-load size is converted to MB for the comparison; a negative free size skips the
		// storage check.
		long preSize = (Singlton.getInstance("AssetBundleLoader") as AssetBundleLoader).GetPreLoadSize() / (1024*1024);
		long space = Utility.GetStorageFreeSize();
		if(space >= 0 && preSize > space)
		{
			NvLocalizationManager loc = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
			
			(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(loc.GetValue("DownloadMemorryError"),string.Empty,NvMessageBox.EMessageBoxStyle.eStyle_YesNo, 
																OnMemorryError,false,true);
			return;
		}
		Utility.E_NETWORK_ENV nEnv = Utility.GetNetworkEnvironment();
		// On mobile data the user must confirm before downloading; any other network starts at
		// once.
		if(nEnv == Utility.E_NETWORK_ENV.E_NETENV_GPRS)
		{
			NvLocalizationManager loc = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
			(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(loc.GetValue("DownloadConfirm"),string.Empty,NvMessageBox.EMessageBoxStyle.eStyle_YesNo,
																OnDownloadConfirm,false,true);
		}
		else
			BeginPreLoad();
	}
	
	void OnMemorryError(int code,object userContext)
	{
		// Only NO quits; YES just closes the dialog and leaves the screen waiting.
		if(code == (int)NvMessageBox.CommonButtonCode.NO)
			Utility.QuitGame();
	}
	
	void OnDownloadConfirm(int code,object userContext)
	{
		if(code == (int)NvMessageBox.CommonButtonCode.YES)
			BeginPreLoad();
	}
	
	void BeginPreLoad()
	{
		// Guards against double starts from repeated clicks or dialog confirmations.
		if(bLoading)
			return;
		if(Utility.GetNetworkEnvironment() != Utility.E_NETWORK_ENV.E_NETENV_WIFI)
		{
			NvSoundController sControl = Singlton.getInstance("NvSoundController") as NvSoundController;
			sControl.PlayBgm("bgm_title",0.2f,0.5f);
		}
		ShowBar();
		
		
		AssetBundleLoader loader = Singlton.getInstance("AssetBundleLoader") as AssetBundleLoader;
		// The loader's returned total becomes the bar denominator.
		loadCount = loader.AllPreDownload(OnOneAssetLoad,OnAllLoadEnd);
		
		bLoading = true;
	}
	
	/// <summary>
	/// Used after a failed run: it clears the counters and error-dialog flag, then downloads again
	/// with the same callbacks.
	/// </summary>
	void RestartPreload()
	{
		if(bLoading)
			return;
		bBarDirty = true;
		currCount = 0;
		errorCount = 0;
		showErrorOnce = false;
		
		AssetBundleLoader loader = Singlton.getInstance("AssetBundleLoader") as AssetBundleLoader;
		loadCount = loader.AllPreDownload(OnOneAssetLoad,OnAllLoadEnd);
		
		bLoading = true;
	}
	
	void OnOneAssetLoad(object loadObj,AssetLoadHandle args,bool isError)
	{
		if(isError)
		{
			errorCount++;
			Utility.DebugLogError("PreLoad " + args.AssetPath + " is error !!!");
			// Counts failures only; errorCount is not compared with loadCount.
			if(!showErrorOnce && errorCount > ERROR_NOTIFY_COUNT)
			{
				showErrorOnce = true;
				
				(Singlton.getInstance("AssetBundleLoader") as AssetBundleLoader).StopWatingLoad();
			}
		}
		else
		{
			(Singlton.getInstance("AssetBundleLoader") as AssetBundleLoader).RemovePreLoadPath(loadObj as string);
			currCount ++;
			float percent = (float)currCount/(float)loadCount;
			bBarDirty = true;
			// Equals percent*4 > currStep. With loadCount 100, the 51st success gives 2.04 > 1, so
			// the step becomes 2; one call advances at most one step.
			if((float)currStep < percent/(1f/BAR_STEP_COUNT))
			{
				currStep ++;
				BeginSmokeChange(currStep);
			}
		}
	}
	
	void OnAllLoadEnd(object args, bool isError)
	{
		(Singlton.getInstance("AssetBundleLoader") as AssetBundleLoader).ForceSaveNewFileList();
		
		// Cleared before the dialog so that choosing YES can pass RestartPreload's guard.
		bLoading = false;
		if(isError)
		{
			Utility.DebugLogError("PreLoad  is error end!!!");
			NvLocalizationManager loc = Singlton.getInstance("NvLocalizationManager") as NvLocalizationManager;
			(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(loc.GetValue("DownloadError"),string.Empty,NvMessageBox.EMessageBoxStyle.eStyle_YesNo, 
																OnAllErrorConfirm,false,true);
		}
		else
		{
			// Success skips the end panel and goes straight to the title scene.
			OnOkClick(this);
		}
	}
	
	void OnErrorConfirm(int code,object userContext)
	{
		// YES does nothing; any other button quits.
		if(code == (int)NvMessageBox.CommonButtonCode.YES)
		{
		}
		else
			Utility.QuitGame();
	}
	
	void OnAllErrorConfirm(int code,object userContext)
	{
		if(code == (int)NvMessageBox.CommonButtonCode.YES)
		{
			RestartPreload();
		}
		else
			Utility.QuitGame();
	}
	
	void OnOkClick(UnityEngine.Object obj)
	{
		(Singlton.getInstance("AssetBundleLoader") as AssetBundleLoader).bSkipPreLoad = true;
		SceneManager sManager = Singlton.getInstance("SceneManager") as SceneManager;
		sManager.ChangeScene("TitleScene",null);
	}
	
	void OnLeftClick(UnityEngine.Object obj)
	{
		Select(currIndex - 1);
	}
	
	void OnRightClick(UnityEngine.Object obj)
	{
		Select(currIndex + 1);
	}
	#endregion
	
	#region ShowPart
	/// <summary>
	/// The three panels are shown one at a time.
	/// </summary>
	void ShowBegin()
	{
		barPart.SetActive(false);
		btnPart.SetActive(true);
		endPart.SetActive(false);
	}
	
	void ShowBar()
	{
		barPart.SetActive(true);
		btnPart.SetActive(false);
		endPart.SetActive(false);
	}
	
	void ShowEnd()
	{
		barPart.SetActive(false);
		btnPart.SetActive(false);
		endPart.SetActive(true);
	}
	#endregion
}
