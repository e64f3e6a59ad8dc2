/*
 * Builds the role-selection screen from the role list held by NvPlayerManager, cloning one
 * template row per role into a table. The first row is lit on start, which records its player id,
 * and clicking another row moves the light. The enter button posts login command 11005 with the
 * world, player and device ids. A successful reply stores the session, logs the player in and
 * prepares the tutorial. The other buttons show the loading indicator and switch scene.
 */
using System.Collections.Generic;

using UnityEngine;

public class UIPlayerList : MonoBehaviour
{
    public GameObject ItemTem;
    public GameObject NoRole;
    public Transform TableTrans;
    public GameObject EnterGame;
    public GameObject CreateRole;

	private UIPlayerItem curItem;

	public UITable table;

    void Start ()
    {
		MsgPlayerList role_msg = NvPlayerManager.getInstance().mPlayerRoleMsg;
		List<PlayerInfo> role_list = role_msg.player_list;

		if (role_list != null )
		{
			// More than five roles, that is six or more, greys out the create button and disables
			// its collider.
			if (role_list.Count>5 && CreateRole.collider != null)
			{
				CreateRole.collider.enabled = false;
				CreateRole.GetComponent<UISprite>().color = Color.gray;
			}
			
			if (role_list.Count > 0)
			{
				foreach (PlayerInfo item_obj in role_list)
				{
					GameObject role_obj = Instantiate(ItemTem) as GameObject;
					Utility.DebugLog("#############################GameObject" + role_obj.name);
					if (role_obj != null)
					{
						role_obj.transform.parent = TableTrans;

						// The clone is parented first, then takes the template's local position
						// and a reset scale, so it is laid out like the template inside the table.
						role_obj.transform.localPosition = ItemTem.transform.localPosition;
						role_obj.transform.localScale = Vector3.one;

						UIPlayerItem item = role_obj.GetComponent<UIPlayerItem>();
						if (item != null)
						{
							item.Level.text = "lv :  " + item_obj.lv.ToString();
							Utility.DebugLog("#############################Level" + item_obj.lv);
							item.NickName.text = item_obj.nickname.ToString();
							
							item.playerID = item_obj.player_id;
							Utility.DebugLog("#############################Level" + item_obj.player_id);

                            item.RoleClass.spriteName = Utility.School2SpriteName(item_obj.school);
							
							// The portrait sprite comes from the resource entry keyed by chara_id
							// as a string, then by "0".
							item.RoleImage.spriteName = role_msg.resource[item_obj.chara_id.ToString()]["0"].res_filename;

							// The first row built becomes the current one, so entering without a
							// click logs in with the first role.
							if (curItem == null)
							{
								curItem = item;
								curItem.SetLight(true);
							}
							else
							{
								item.SetLight(false);
							}
						}
					}
				}
			}
			else
			{
				ShowNoRole ();
			}
		}
		else
		{
			ShowNoRole ();
		}

		// The template is detached and hidden after cloning, so the table repositions only the
		// clones.
		ItemTem.transform.parent = null;
		ItemTem.SetActive(false);

		table.repositionNow = true;
		table.Reposition();
	}

	private void ShowNoRole()
	{
		// Runs when the role list is null or empty; it disables the enter button's collider and
		// greys it out.
		NoRole.SetActive(true);
		
		if (EnterGame.collider != null)
		{
			EnterGame.collider.enabled = false;
			EnterGame.GetComponent<UISprite>().color = Color.gray;
		}
	}
	
	private void on_Click(GameObject obj)
	{
		// The clicked object sits one level below its row, so the row component is read from its
		// parent.
		UIPlayerItem item = obj.transform.parent.gameObject.GetComponent<UIPlayerItem>();
		if (item != null)
		{
			// The new row is lit before the old one is dimmed, and lighting it is what updates the
			// current player id.
			item.SetLight(true);
			curItem.SetLight(false);
			curItem = item;
		}
	}

	private void on_Btn_Close()
	{
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(true, false);
		(Singlton.getInstance("SceneManager") as SceneManager).ChangeScene("TitleScene", null);
	}

	private void on_Btn_Create()
	{
		(Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).ShowLoadingIndicator(true, false);
		(Singlton.getInstance("SceneManager") as SceneManager).ChangeScene("SelectCharacter", null);
	}

	private void on_Btn_Enter()
	{
		OnCallPlayerLogin();
	}

	private void OnCallPlayerLogin()
	{
		// コマンド実行
		NetworkUtils.NetworkArgument args = NvNetworkHandler.getInstance().queryNetworkArgument (11005);
		args.modifyField("world_id", NvPlayerManager.getInstance().current_world_id);
		args.modifyField("player_id", NvPlayerManager.getInstance().current_player_id);
		// The device id is "1" on Android, "2" on iPhone and "0" everywhere else, including the
		// editor.
		string device_id = "0";
		if (Application.platform == RuntimePlatform.Android)
		{
			device_id = "1";
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			device_id = "2";
		}

		args.modifyField("device_id", device_id);

		NvNetworkHandler.getInstance().postCommandSafe( 11005, 
		                                            args, 
		                                            new NetworkUtils.NetworkGenericCallback(OnPlayerLoginOk), 
		                                            new NetworkUtils.NetworkGenericErrorCallback(OnPlayerLoginError), false);

		Lock();
		
		Utility.DebugLogWarning(">>>>>>   STEP 5: PLAYER LOGIN <<<<<<");
	}
    
	private void OnPlayerLoginOk( uint msgId, object obj, object userObj )
	{
		Utility.DebugLog("=====> OnPlayerLoginOk");
        
		MsgWorldPlayerLogin message = obj as MsgWorldPlayerLogin;
        
        // Only a successful reply stores the world and session ids and logs in; Unlock runs either
        // way.
        if( (obj as MsgBase).isSuccess )
		{
			NvGame.gWorldId 		 = NvPlayerManager.getInstance().current_world_id;
			NvGame.gPlayerSessionId = message.player_session_id;
			
			NvPlayerManager pmng = Singlton.getInstance( "NvPlayerManager" ) as NvPlayerManager;
			pmng.Login(message);
			
			CreateTutorial();
        }
		Unlock();
	}
    
	private void OnPlayerLoginError( uint msgId, object obj, object userObj)
	{
		Utility.DebugLog("=====> OnPlayerLoginError");
        
		Unlock();
	}



    /// <summary>
    /// ロック
    /// </summary>
    private void Lock()
	{
	}
    
    /// <summary>
    /// アンロック
    /// </summary>
    private void Unlock()
    {
	}

	private void CreateTutorial(NvTutorialManager.Loadcallback cb = null)
	{
		// チュートリアル作成
		NvTutorialManager tmg = Singlton.getInstance( "NvTutorialManager" ) as NvTutorialManager;
		tmg.ResetTutorial();
		
		if( Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer )
		{
			// The player level is copied only in the editor, on Windows and on Android or iPhone;
			// other platforms skip it.
			tmg.mPlayerLevel = NvPlayerManager.getInstance().CurrentPlayer.level;
		}
		else if( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer )
		{
			tmg.mPlayerLevel = NvPlayerManager.getInstance().CurrentPlayer.level;
		}
		tmg.SetCallback(cb);
	}
}
