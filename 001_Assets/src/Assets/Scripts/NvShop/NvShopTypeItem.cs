using UnityEngine;

/// <summary>
/// 商店类型对象
/// </summary>
public class NvShopTypeItem : MonoBehaviour 
{
    public UISprite m_Sprite;

	private bool		m_IsClicked;

	public int 			m_Type = (int)NvShopDlgNew.ShopSellType.Max;

	private Vector3		m_InitScale = Vector3.one;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	/// <summary>
	/// 应用
	/// </summary>
	/// <param name='dlg'>
	/// Dlg.
	/// </param>
	/// <param name='type'>
	/// Type.
	/// </param>
	/// <param name='isclicked'>
	/// Isclicked.
	/// </param>
	public void Apply(NvShopDlgNew dlg, int type, bool isclicked)
	{
		m_InitScale = base.gameObject.transform.localScale;
		m_Type = type;
		m_IsClicked = isclicked;
		if(m_Type >= (int)NvShopDlgNew.ShopSellType.hotsell && m_Type < (int)NvShopDlgNew.ShopSellType.Max)
		{
			m_Sprite.spriteName = "ShopType_" + m_Type.ToString();
		}

		if(m_IsClicked)
		{
			m_Sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			base.gameObject.transform.localScale = new Vector3(m_InitScale.x * 1.1f, m_InitScale.y * 1.1f, 1.0f);
            m_Sprite.depth = 2;
		}
		else
		{
			m_Sprite.color = new Color(0.54f, 0.54f, 0.54f, 1.0f);
			base.gameObject.transform.localScale = m_InitScale;
            m_Sprite.depth = 0;
		}
		UIButtonMessage comp = m_Sprite.GetComponent<UIButtonMessage>();
		comp.target = dlg.gameObject;
		comp.functionName = "OnClickedType";
	}
	
	/// <summary>
	/// Sets the clicked.
	/// </summary>
	/// <param name='isclick'>
	/// Isclick.
	/// </param>
	public void SetClicked(bool isclick)
	{
		m_IsClicked = isclick;
		if(m_IsClicked)
		{
			m_Sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			base.gameObject.transform.localScale = new Vector3(m_InitScale.x * 1.1f, m_InitScale.y * 1.1f, 1.0f);
            m_Sprite.depth = 2;
		}
		else
		{
			m_Sprite.color = new Color(0.54f, 0.54f, 0.54f, 1.0f);
			base.gameObject.transform.localScale = m_InitScale;
            m_Sprite.depth = 0;
		}        
	}

	/// <summary>
	/// Gets the type of the item.
	/// </summary>
	/// <returns>
	/// The item type.
	/// </returns>
	public NvShopDlgNew.ShopSellType GetItemType()
	{
		return (NvShopDlgNew.ShopSellType)m_Type;
	}
}
