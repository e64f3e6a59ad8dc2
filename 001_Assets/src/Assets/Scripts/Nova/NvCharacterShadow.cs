/*
 * Creates a shadow child from a Resources prefab in Awake, hidden by default, then lets callers
 * toggle its renderer, set its material alpha and scale it; each setter needs that child, so none
 * may run before Awake.
 */
using UnityEngine;

public class NvCharacterShadow : MonoBehaviour {
	GameObject shadowobj;
	bool m_IsVisable = false;
	Vector3 m_LocalScale = new Vector3(1f,1f,1f);
	void Awake()
	{
		shadowobj = Instantiate(Resources.Load("Common/Shadow/shadowperfab",typeof(GameObject))) as GameObject;
		shadowobj.transform.parent = gameObject.transform;
		
		shadowobj.transform.localPosition = new Vector3(0,0.1f,0);
		shadowobj.renderer.enabled = m_IsVisable;
	}

	public void SetVisable(bool IsVisable)
	{
		m_IsVisable = IsVisable;
		shadowobj.renderer.enabled = m_IsVisable;
	}

	public void SetAlpha(float newalpha)
	{
		if( shadowobj.renderer.material!=null)
		{
			Color nowCol = shadowobj.renderer.material.color;
			Color dstCol = new Color(nowCol.r,nowCol.g,nowCol.b,newalpha );	
			shadowobj.renderer.material.color = dstCol;
		}
	}
	public void SetScale(Vector3 scale)
	{
		m_LocalScale = scale;
		// This multiplies the current scale rather than replacing it, so two calls with (2,2,2)
		// leave the shadow four times its original size.
		shadowobj.transform.localScale = new Vector3(shadowobj.transform.localScale.x * m_LocalScale.x, shadowobj.transform.localScale.y * m_LocalScale.y, shadowobj.transform.localScale.z * m_LocalScale.z);
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
