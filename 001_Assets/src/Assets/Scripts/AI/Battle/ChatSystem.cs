/*
 * Opens the chat scene in player, world or union mode and starts the matching chat UI once the
 * scene loads. Open records the mode and player id before requesting the scene, because the load
 * callback reads them later; Close runs a callback registered through CloseCallBack.
 */
using UnityEngine;

public class ChatSystem : MonoBehaviour
{
	public enum CHATTYPE
	{
		TYPE_PLAYER,
		TYPE_WORLD,
		TYPE_Union

	}
	
	public delegate void delegateClose();
	
	int playerID = 0;
	
	delegateClose closeCallBack = null;
	CHATTYPE curType = CHATTYPE.TYPE_WORLD;
	public void Open(CHATTYPE type, int id = 0)
	{
		curType = type;
		playerID = id;
		SceneManager SM = Singlton.getInstance("SceneManager") as SceneManager;
		if ( SM == null )
		{
			return;
		}

		SM.AddScene("Scene - Chat", new SceneLoadItem.delegateCallBack( OnNoticeSceneLoaded ), true);
	}
	public void OnNoticeSceneLoaded(string name)
	{		
		GameObject gb  = GameObject.Find("UIChat");
		if(gb!=null)
		{
			UIChatManager euh = gb.GetComponent<UIChatManager>();
			if(euh!=null)
			{
				switch (curType)
				{
				case CHATTYPE.TYPE_PLAYER:
					euh.PlayerStart();
					euh.TurnToPlayer(playerID.ToString());
					break;
				case CHATTYPE.TYPE_Union:
					euh.UnionStart();
					break;
				case CHATTYPE.TYPE_WORLD:
					euh.WorldStart();
					break;
				}
			}
		}
	}
	public void CloseCallBack(delegateClose callback)
	{
		closeCallBack = callback;
	}
	public void Close()
	{
		if(closeCallBack != null)
		{
			closeCallBack();
			// Cleared after use, so a second Close does nothing until a callback is registered
			// again.
			closeCallBack = null;
		}
	}
}
