using System.Collections.Generic;
using UnityEngine;

// What a won (or ended) battle gave (NvFightView.OpenBattleReward): experience, gold, coins, maturity, up to six items
// (icon, name and amount from the reply's dict and resources) and the friend who helped. Its buttons go on to the
// next battle of the dungeon (EventOnContinue, when SetEnableContinue allows it), back to the scene the battle came
// from (EventOnOk) or to the village (EventOnBackToVillage), both when SetEnableQuit allows it. The choice runs
// once the dialog has closed.
public class NvUIBattleReward : NvUIDialogBase
{
	public delegate void ButtonHandler();

	public ButtonHandler EventOnContinue;
	public ButtonHandler EventOnOk;
	public ButtonHandler EventOnBackToVillage;

	public UILabel m_ExpLabel;
	public UILabel m_GoldLabel;
	public UILabel m_MCoinLabel;
	public UILabel m_MaturityLabel;
	public UISprite[] m_ItemIcons = new UISprite[6];
	public UILabel[] m_ItemLabels = new UILabel[6];
	public GameObject m_FriendNode;
	public UILabel m_FriendNameLabel;
	public UISprite m_FriendHeadSprite;
	public GameObject m_ContinueBtn;
	public GameObject m_OkBtn;
	public GameObject m_BackToVillageBtn;

	private MsgBase m_Msg = null;
	private int m_Exp = 0;
	private int m_Gold = 0;
	private int m_MCoin = 0;
	private int m_Maturity = 0;
	private List<RewardItemBase> m_Items = new List<RewardItemBase>();
	private UserBaseData m_Friend = null;
	private bool m_EnableQuit = true;
	private bool m_EnableContinue = false;
	private ButtonHandler m_Chosen = null;

	// msg: the battle's reply (names and icons of the items); friend: the friend who helped (null: none)
	public void SetReward(MsgBase msg, int exp, int gold, int mcoin, int maturity, List<RewardItemBase> items, UserBaseData friend)
	{
		m_Msg = msg;
		m_Exp = exp;
		m_Gold = gold;
		m_MCoin = mcoin;
		m_Maturity = maturity;
		m_Items.Clear();
		if (items != null)
		{
			m_Items.AddRange(items);
		}
		m_Friend = friend;
	}

	public void SetEnableQuit(bool enable)
	{
		m_EnableQuit = enable;
		ApplyButtons();
	}

	public void SetEnableContinue(bool enable)
	{
		m_EnableContinue = enable;
		ApplyButtons();
	}

	protected override void OnDlgBeginEffect(EDialogEffect effect)
	{
		if (effect == EDialogEffect.eDE_OpenEffect)
		{
			m_Chosen = null;
			Apply();
		}
	}

	protected override void OnDlgEndEffect(EDialogEffect effect)
	{
		if (effect == EDialogEffect.eDE_CloseEffect)
		{
			ButtonHandler handler = m_Chosen;
			m_Chosen = null;
			if (handler != null)
			{
				handler();
			}
		}
	}

	void OnContinue()
	{
		if (m_EnableContinue)
		{
			Choose(EventOnContinue);
		}
	}

	void OnOk()
	{
		if (m_EnableQuit)
		{
			Choose(EventOnOk);
		}
	}

	void OnBackToVillage()
	{
		if (m_EnableQuit)
		{
			Choose(EventOnBackToVillage);
		}
	}

	private void Choose(ButtonHandler handler)
	{
		if (!isRun)
		{
			return;
		}
		NvSoundController soundCtr = Singlton.getInstance("NvSoundController") as NvSoundController;
		if (soundCtr != null)
		{
			soundCtr.PlaySe("se_click", false);
		}
		m_Chosen = handler;
		closeDialog();
	}

	private void Apply()
	{
		SetLabel(m_ExpLabel, m_Exp.ToString());
		SetLabel(m_GoldLabel, m_Gold.ToString());
		SetLabel(m_MCoinLabel, m_MCoin.ToString());
		SetLabel(m_MaturityLabel, m_Maturity.ToString());

		for (int i = 0; i < m_ItemIcons.Length || i < m_ItemLabels.Length; i++)
		{
			UISprite icon = (i < m_ItemIcons.Length) ? m_ItemIcons[i] : null;
			UILabel label = (i < m_ItemLabels.Length) ? m_ItemLabels[i] : null;
			bool hasItem = i < m_Items.Count && m_Items[i] != null;
			if (icon != null)
			{
				icon.gameObject.SetActiveRecursively(hasItem);
				icon.spriteName = (hasItem && m_Msg != null) ? m_Msg.GetResIconName(m_Items[i].item_id) : string.Empty;
			}
			if (label != null)
			{
				label.gameObject.SetActiveRecursively(hasItem);
				label.text = hasItem ? GetItemText(m_Items[i]) : string.Empty;
			}
		}

		bool hasFriend = m_Friend != null && m_Friend.lv > 0;
		if (m_FriendNode != null)
		{
			m_FriendNode.SetActiveRecursively(hasFriend);
		}
		if (hasFriend)
		{
			SetLabel(m_FriendNameLabel, m_Friend.nickname);
			if (m_FriendHeadSprite != null)
			{
				m_FriendHeadSprite.spriteName = m_Friend.portraitName;
			}
		}

		ApplyButtons();
	}

	private string GetItemText(RewardItemBase item)
	{
		string name = (m_Msg != null) ? m_Msg.GetDictName(item.item_id) : string.Empty;
		return name + " x" + item.amount;
	}

	private void ApplyButtons()
	{
		if (m_ContinueBtn != null)
		{
			m_ContinueBtn.SetActiveRecursively(m_EnableContinue);
		}
		if (m_OkBtn != null)
		{
			m_OkBtn.SetActiveRecursively(m_EnableQuit);
		}
		if (m_BackToVillageBtn != null)
		{
			m_BackToVillageBtn.SetActiveRecursively(m_EnableQuit);
		}
	}

	private void SetLabel(UILabel label, string text)
	{
		if (label != null)
		{
			label.text = text ?? string.Empty;
		}
	}
}
