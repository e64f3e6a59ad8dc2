/*
 * Fills a row of two server frames and scales its root to the screen ratio; the second frame is
 * hidden when its data is null or has id -1 or 0.
 */
using UnityEngine;

public class NvServerGroupBase : MonoBehaviour
{
	public Transform m_rootTransForm;
	public NvServerBaseFrame m_Frame1;
	public NvServerBaseFrame m_Frame2;
	
	public void SetData( WorldServerStatus data1, WorldServerStatus data2, NvServerDivideDlg _owner)
	{
		
		Vector3 scale = Utility.GetScreenRatio();
		m_rootTransForm.localScale = scale;
		
		if( data1 != null )
		{
			m_Frame1.SetData( data1 );
			if( _owner != null )
				m_Frame1.owner = _owner;
		}
	
		if( data2 != null && data2.id != -1 && data2.id != 0)
		{
			m_Frame2.SetData( data2 );
			if( _owner != null )
				m_Frame2.owner = _owner;
		}
		else
		{
			if (m_Frame2 != null)
				m_Frame2.gameObject.SetActive(false);
		}
	}
}
