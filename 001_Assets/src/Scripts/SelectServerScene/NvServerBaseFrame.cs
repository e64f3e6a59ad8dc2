/*
 * Shows one server in the divide dialog's grid and forwards clicks to the dialog that owns it.
 * SetData keeps a clone of the status, sets the name, picks a status sprite and grays the base for
 * servers whose open_flag is E_FLAG_NO. OnSelectServer ignores those closed servers and hands the
 * owner a fresh clone.
 */
using UnityEngine;

public class NvServerBaseFrame : MonoBehaviour
{
	public UILabel m_ServerName;
	public UISprite m_ServerStatus;
	public UISprite m_FrameBase;
	public UITexture m_ImgWelcome;
	
	[HideInInspector]
	public NvServerDivideDlg owner;
	public WorldServerStatus mData;
	private Color GrayColor = new Color(( 127f / 255f ), ( 127f / 255f ), ( 127 / 255f ), 1.0f);
	private Color EmptyColor= new Color((255f / 255f), (255f / 255f), (255 / 255f), 1.0f);
	
	public void SetData( WorldServerStatus data )
	{
		Utility.DebugLogError( "===>>>> SetData " + NvGlobalFunc.GetAllName( gameObject ) );
		mData = data.Clone();
		m_ServerName.text = data.name;
		if( m_ServerStatus != null )
		{
			// E_STATUS_RECOMMEND and any status not listed here keep whatever sprite name was
			// already set.
			switch ( data.status  )
			{
				case (int)WorldServerStatus.EServerStatus.E_STATUS_NEW:
					m_ServerStatus.spriteName = "new";
					break;
				
				case (int)WorldServerStatus.EServerStatus.E_STATUS_RECOMMEND:
					break;
				
				case (int)WorldServerStatus.EServerStatus.E_STATUS_NORMAL:
					m_ServerStatus.spriteName = "hot";
					break;	
				
				case (int)WorldServerStatus.EServerStatus.E_STATUS_MAINTAIN:
					m_ServerStatus.spriteName = "preserve";
					break;
				
				case (int)WorldServerStatus.EServerStatus.E_STATUS_CROWD:
					m_ServerStatus.spriteName = "crowd";
					break;
			}
		}
		
		if ( m_FrameBase != null )
		{	
			// Any flag other than E_FLAG_NO, including E_FLAG_NEW, gets the plain white color.
			if( data.open_flag == (int)WorldServerStatus.EFlag.E_FLAG_NO )
			{
				m_FrameBase.color = GrayColor;
			}
			else
			{
				m_FrameBase.color = EmptyColor;
			}
		}
	}
	
	void OnSelectServer()
	{
		if( mData != null && mData.open_flag == (int)WorldServerStatus.EFlag.E_FLAG_NO )
		{
			return;
		}
		if ( owner != null )
			owner.OnSelectServer( mData.Clone() );
	}
}
