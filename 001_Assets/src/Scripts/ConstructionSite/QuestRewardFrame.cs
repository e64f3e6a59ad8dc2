/*
 * Fills a quest reward panel from one quest entry. Experience, gold and maturity rows are shown
 * with a localized "+amount" label only when their value is positive. Each of the two material
 * slots is shown, with an icon and display name looked up through the construction view, only when
 * its item id is nonzero. Awake caches the localization manager that SetRewardDetail uses for the
 * labels.
 */
using UnityEngine;

public class QuestRewardFrame : MonoBehaviour {
	
	/// <summary>
	/// Replaced on every SetRewardDetail call and used to turn material item ids into sprite and
	/// display names.
	/// </summary>
	private NvConstructionView m_ConstructionView;
	private NvLocalizationManager m_Localization;
	
	public UILabel m_QuestExpLabel;
	public UILabel m_QuestGoldLabel;
	public UILabel m_QuestMaturityLabel;
	
	public UISprite m_Material1Sprite;
	public UILabel m_Material1;
	
	public UISprite m_Material2Sprite;
	public UILabel m_Material2;
	
	
	public GameObject m_ExpGameObj;
	public GameObject m_GoldGameObj;
	public GameObject m_MaturityObj;
	public GameObject m_Material1Obj;
	public GameObject m_Material2Obj;
	
	
	
	void Awake () {
		m_Localization = Singlton.getInstance ("NvLocalizationManager") as NvLocalizationManager;
	}
	
	void Start () {
	}
	
	void Update () {
	}
	
	/// <summary>
	/// idx selects the entry in questGp.m_CurrentQuests that every row reads. For example, exp 50
	/// and gold 0 give an exp row of the localized "Exp" text plus "+50", and the gold row is
	/// hidden.
	/// </summary>
	public void SetRewardDetail(NvConstructionView consView, NvConstructionQuestGroup questGp, int idx)
	{
		m_ConstructionView = consView;
		// A zero or negative value hides the row and leaves its label text unchanged.
		if (questGp.m_CurrentQuests[idx].exp <= 0)
		{
			m_ExpGameObj.SetActiveRecursively(false);
		}
		else
		{
			m_ExpGameObj.SetActiveRecursively(true);
			
			Utility.DebugLog("YYYYYYYYYYYY m_Localization = " + m_Localization + "   YYYYYYYYY = " + questGp);
			m_QuestExpLabel.text = m_Localization.GetValue ("Exp") + "+" + questGp.m_CurrentQuests[idx].exp;
		}
		
		if (questGp.m_CurrentQuests[idx].gold <= 0)
		{
			m_GoldGameObj.SetActiveRecursively(false);
		}
		else
		{
			m_GoldGameObj.SetActiveRecursively(true);
			m_QuestGoldLabel.text = m_Localization.GetValue ("Gold") + "+" + questGp.m_CurrentQuests[idx].gold;
		}
		
		if (questGp.m_CurrentQuests[idx].maturity <= 0)
		{
			m_MaturityObj.SetActiveRecursively(false);
		}
		else
		{
			m_MaturityObj.SetActiveRecursively(true);
			m_QuestMaturityLabel.text = m_Localization.GetValue ("Maturity") + "+" + questGp.m_CurrentQuests[idx].maturity;
		}
		
		
		// Item id 0 means no first material, so the slot is hidden and its text is emptied, unlike
		// the numeric rows.
		if (questGp.m_CurrentQuests[idx].item1_id != 0)
		{
			m_Material1Obj.SetActiveRecursively(true);
			m_Material1Sprite.spriteName = m_ConstructionView.getQuestResName(questGp.m_CurrentQuests[idx].item1_id);
			m_Material1.text =  m_ConstructionView.getQuestDictName(questGp.m_CurrentQuests[idx].item1_id) + "+" + questGp.m_CurrentQuests[idx].item1_amount ;
		}
		else
		{
			m_Material1Obj.SetActiveRecursively(false);
			m_Material1.text = string.Empty;
		}
		
		// Applies the same id-0 rule to the second material slot.
		if (questGp.m_CurrentQuests[idx].item2_id != 0)
		{
			m_Material2Obj.SetActiveRecursively(true);
			m_Material2Sprite.spriteName = m_ConstructionView.getQuestResName(questGp.m_CurrentQuests[idx].item2_id);
			m_Material2.text =  m_ConstructionView.getQuestDictName(questGp.m_CurrentQuests[idx].item2_id) + "+" + questGp.m_CurrentQuests[idx].item2_amount ;
		}
		else
		{
			m_Material2.text = string.Empty;
			m_Material2Obj.SetActiveRecursively(false);
		}
	}
}
