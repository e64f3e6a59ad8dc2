/*
 * Holds the labels and user id for one chat line; CopyTo reads from the given item and writes into
 * this one.
 */
using UnityEngine;

public class UIChatItem : MonoBehaviour
{
	public GameObject chatBT;//玩家按钮
	public UILabel user;
	public UILabel time;
	public UILabel contex;
	public string userid;
	
	
	public void CopyTo(UIChatItem newitem)
	{
		user.text = newitem.user.text;
		time.text = newitem.time.text;
		contex.text= newitem.contex.text;
		userid = newitem.userid;
	}
}
