/*
 * Tints the widget on this GameObject every frame by converting hue, saturation and lightness to
 * RGB. In the default mode the brightness pulses with a fixed hue, and free mode cycles the hue
 * once every 10 seconds.
 */
using UnityEngine;

public class NvAvatarBgColorChange : MonoBehaviour {
	
	private float mfTime = 0.0f;
	
	private UIWidget mWidget;
	public Vector4 mHSBW = new Vector4(0.0f, 1.0f, 0.25f,0.75f);
	
	public bool           mFreeMode = false;
	// Use this for initialization
	void Start () {
		mWidget = gameObject.GetComponent<UIWidget>();
	}
	
	// Update is called once per frame
	void Update () {
		if (!mFreeMode)
		{
			// With defaults z=0.25 and w=0.75, lightness swings between 0.5 and 0.75.
			float bright = Mathf.Abs(Mathf.Sin(mfTime))* mHSBW.z + (mHSBW.w - mHSBW.z);
			mfTime += Time.deltaTime * 0.5f;
			
			Color c = RGBHSL.HSL2RGB(mHSBW.x, mHSBW.y, bright);
			mWidget.color = c;
		}
		else
		{
			mfTime += Time.deltaTime / 10.0f;
			if (mfTime > 1.0f)
				mfTime -= 1.0f;
			Color c = RGBHSL.HSL2RGB(mfTime, 1.0f, 0.75f);
			mWidget.color = c;
		}
	}
}
