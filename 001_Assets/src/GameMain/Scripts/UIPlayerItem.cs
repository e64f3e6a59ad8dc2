/*
 * Role row in the character list; lighting it also makes its playerID, as a string, the manager's
 * current player id.
 */
using UnityEngine;

public class UIPlayerItem : MonoBehaviour
{	
	public UILabel Level;
	public UILabel NickName;
	public UISprite RoleClass;
	public UISprite RoleImage;
	
	public GameObject light;
	
	public int playerID;

	public void SetLight(bool flag)
	{
		if (flag)
		{
			NvPlayerManager.getInstance().current_player_id = playerID.ToString();
			light.SetActive(true);

		}
		else
		{
			light.SetActive(false);
		}
	}
}
