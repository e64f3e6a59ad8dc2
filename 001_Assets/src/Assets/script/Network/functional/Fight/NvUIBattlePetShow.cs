using System.Collections.Generic;
using UnityEngine;

// The battle's side panel (NvFightView.ShowPet): each fighter of both teams with its name, level, school, HP, MP and
// buffs (an NvUICharaDesc per fighter, kept up to date by the fighters' HP/MP and buff listeners of
// NvFightController), and the divine pet each side brings out, picked at random among its pets on the field (the
// other side's only in a player battle). QuitShow leaves it when the battle ends.
public class NvUIBattlePetShow : NvUIDialogBase
{
	private const int kClassifyChara = 0;		// the first part of a listener's uuid "<classify>_<team>_<box>"

	public NvUICharaDesc[] m_OurCharaDescs = new NvUICharaDesc[5];
	public NvUICharaDesc[] m_OtherCharaDescs = new NvUICharaDesc[5];
	public GameObject m_OurPetNode;
	public GameObject m_OtherPetNode;
	public UISprite m_OurPetHead;
	public UISprite m_OtherPetHead;
	public UILabel m_OurPetName;
	public UILabel m_OtherPetName;

	private NvFightController m_FightCtr = null;
	private NvFormingProxy.FormingCharacter[] m_OurPets = null;
	private NvFormingProxy.FormingCharacter[] m_OtherPets = null;
	private bool m_IsShowOtherPet = false;
	private NvFormingProxy.FormingCharacter[] m_OurCharas = null;
	private NvFormingProxy.FormingCharacter[] m_OtherCharas = null;

	private Dictionary<string, BattleCharaDesc> m_Descs = new Dictionary<string, BattleCharaDesc>();
	private Dictionary<string, NvUICharaDesc> m_DescWidgets = new Dictionary<string, NvUICharaDesc>();
	private List<string> m_ListenedUuids = new List<string>();

	public void SetFightController(NvFightController ctr)
	{
		m_FightCtr = ctr;
	}

	// ours / others: the pets on the field of each side; isShowOther: the other side's pet is shown too (player battles)
	public void SetPetList(NvFormingProxy.FormingCharacter[] ours, NvFormingProxy.FormingCharacter[] others, bool isShowOther)
	{
		m_OurPets = ours;
		m_OtherPets = others;
		m_IsShowOtherPet = isShowOther;
	}

	public void SetCharaList(NvFormingProxy.FormingCharacter[] ours, NvFormingProxy.FormingCharacter[] others)
	{
		m_OurCharas = ours;
		m_OtherCharas = others;
	}

	protected override void OnDlgInit()
	{
		DlgInit();
	}

	protected override void OnDlgClose()
	{
		StopListening();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		StopListening();
	}

	// (Re)builds the panel for the fighters now on the field and listens to them.
	public void DlgInit()
	{
		StopListening();
		m_Descs.Clear();
		m_DescWidgets.Clear();

		InitTeam(1, m_OurCharas, m_OurCharaDescs);
		InitTeam(2, m_OtherCharas, m_OtherCharaDescs);

		ShowPet(m_OurPetNode, m_OurPetHead, m_OurPetName, m_OurPets, true);
		ShowPet(m_OtherPetNode, m_OtherPetHead, m_OtherPetName, m_OtherPets, m_IsShowOtherPet);
	}

	// The battle is over: the panel stops listening and closes.
	public void QuitShow()
	{
		StopListening();
		closeDialog();
	}

	private void InitTeam(int teamId, NvFormingProxy.FormingCharacter[] charas, NvUICharaDesc[] widgets)
	{
		int slot = 0;
		if (charas != null)
		{
			foreach (NvFormingProxy.FormingCharacter chara in charas)
			{
				if (chara == null)
				{
					continue;
				}
				string uuid = kClassifyChara + "_" + teamId + "_" + chara.position;
				BattleCharaDesc desc = new BattleCharaDesc();
				desc.mFormData = chara;
				desc.mHP = chara.hp;
				desc.mMP = chara.mp;
				desc.mIndexSlot = slot;
				NvCharacterModule module = GetModule(teamId, chara.position);
				if (module != null)
				{
					desc.mHP = Mathf.Max(0, module.m_CurHp);
					desc.mMP = Mathf.Max(0, module.m_CurMp);
				}
				m_Descs[uuid] = desc;

				NvUICharaDesc widget = (widgets != null && slot < widgets.Length) ? widgets[slot] : null;
				if (widget != null)
				{
					m_DescWidgets[uuid] = widget;
					widget.Init();
					widget.setVisible(true);
					widget.SetDesc(desc);
				}
				slot++;

				if (module != null && m_FightCtr != null)
				{
					m_FightCtr.AddHpMpUpdateListener(uuid, OnHpMpUpdate);
					m_FightCtr.AddBuffUpdateListener(uuid, OnBuffUpdate);
					m_ListenedUuids.Add(uuid);
				}
			}
		}

		// the slots without a fighter are hidden
		if (widgets != null)
		{
			for (int i = slot; i < widgets.Length; i++)
			{
				if (widgets[i] != null)
				{
					widgets[i].Init();
					widgets[i].setVisible(false);
				}
			}
		}
	}

	private NvCharacterModule GetModule(int teamId, int position)
	{
		if (m_FightCtr == null)
		{
			return null;
		}
		GameObject obj = m_FightCtr.GetObjByBoxIndexAndTeamId(position, teamId);
		return (obj != null) ? obj.GetComponent<NvCharacterModule>() : null;
	}

	private void ShowPet(GameObject node, UISprite head, UILabel name, NvFormingProxy.FormingCharacter[] pets, bool show)
	{
		NvFormingProxy.FormingCharacter pet = null;
		if (show && pets != null && pets.Length > 0)
		{
			pet = pets[Random.Range(0, pets.Length)];
		}
		if (node != null)
		{
			node.SetActiveRecursively(pet != null);
		}
		if (pet == null)
		{
			return;
		}
		if (head != null)
		{
			head.spriteName = pet.protraitName;
		}
		if (name != null)
		{
			name.text = Utility.Rank2ColorCode(pet.rank) + pet.name + "[-]";
		}
	}

	private void StopListening()
	{
		if (m_FightCtr != null)
		{
			foreach (string uuid in m_ListenedUuids)
			{
				m_FightCtr.DeleteHpMpUpdateListener(uuid, OnHpMpUpdate);
				m_FightCtr.DeleteBuffUpdateListener(uuid, OnBuffUpdate);
			}
		}
		m_ListenedUuids.Clear();
	}

	// a fighter's HP and MP changed (NvCharacterView: hp, mp)
	private void OnHpMpUpdate(string uuid, object hp, object mp)
	{
		BattleCharaDesc desc;
		if (!m_Descs.TryGetValue(uuid, out desc))
		{
			return;
		}
		desc.mHP = (int)hp;
		desc.mMP = (int)mp;
		NvUICharaDesc widget;
		if (m_DescWidgets.TryGetValue(uuid, out widget))
		{
			widget.SetHPMP(desc);
		}
	}

	// a buff of a fighter was added or removed (NvPlayerBattle: isAdd, BuffQueueItem)
	private void OnBuffUpdate(string uuid, object isAdd, object item)
	{
		BattleCharaDesc desc;
		BuffQueueItem buff = item as BuffQueueItem;
		if (buff == null || !m_Descs.TryGetValue(uuid, out desc))
		{
			return;
		}
		string key = buff.m_BuffId.ToString();
		if ((bool)isAdd)
		{
			desc.mBuff.Add(buff);
			desc.mDictBuff[key] = buff;
		}
		else
		{
			desc.mBuff.RemoveAll(b => b.m_BuffId == buff.m_BuffId && b.m_InsId == buff.m_InsId);
			if (!desc.mBuff.Exists(b => b.m_BuffId == buff.m_BuffId))
			{
				desc.mDictBuff.Remove(key);
			}
		}
		NvUICharaDesc widget;
		if (m_DescWidgets.TryGetValue(uuid, out widget))
		{
			widget.SetBuff(desc);
		}
	}
}
