/*
 * Holds the player's main, secondary and adventure quest slots plus the list of current quests,
 * and sorts quests by their runtime type. An exact MsgQuestItem counts as a new, not yet accepted
 * quest, and an exact MsgMyQuestItem with status 1 counts as finished. These tests decide which
 * quest to offer first, which badge to show, and counts of current and finished quests.
 */
using System.Collections.Generic;

public class NvConstructionQuestGroup 
{

    public MsgQuestItemBase mainquest;
    public MsgQuestItemBase secondaryquest;
    public MsgQuestItemBase adventurequest;
    public List<MsgQuestItemBase> m_CurrentQuests = new List<MsgQuestItemBase>();

    public MsgQuestItemBase GetFirstAvailQuest()
    {
        // Checked in a fixed priority: main, then secondary, then adventure; null if none is new.
        if (IsNewQuest(mainquest))
        {
            return mainquest;
        }
        if (IsNewQuest(secondaryquest))
        {
            return secondaryquest;
        }
        if (IsNewQuest(adventurequest))
        {
            return adventurequest;
        }
        return null;
    }

    public enum QuestShowBBType
    {
        QUESTNEW,
        QUESTOVER,
        NOQUEST
    }

    public QuestShowBBType GetCurShowEfxBBQuest()
    {
        // A finished quest in any slot takes precedence over a new one.
        if (IsFinishQuest(mainquest) || IsFinishQuest(secondaryquest) || IsFinishQuest(adventurequest))
        {
            return QuestShowBBType.QUESTOVER;
        }
        if (IsNewQuest(mainquest) || IsNewQuest(secondaryquest) || IsNewQuest(adventurequest))
        {
            return QuestShowBBType.QUESTNEW;
        }
        return QuestShowBBType.NOQUEST;
    }

    public static bool IsFinishQuest(MsgQuestItemBase item)
    {
        // Exact type match, so subclasses of MsgMyQuestItem never count as finished here.
        if (item != null && item.GetType() == typeof(MsgMyQuestItem)
            && ((MsgMyQuestItem)item).status == 1)
        {
            return true;
        }
        return false;
    }

    public static bool IsNewQuest(MsgQuestItemBase item)
    {
        if (item != null && item.GetType() == typeof(MsgQuestItem))
        {
            return true;
        }

        return false;
    }

    public int GetQuestNum()
    {
        int i = 0;

        i = this.m_CurrentQuests.Count;

        return i;
    }

    public int GetFinishedQuestNum()
    {
        int i = 0;

        foreach (MsgQuestItemBase _quest in m_CurrentQuests)
        {
            // Unlike IsFinishQuest, "is" also counts subclasses of MsgMyQuestItem.
            if (_quest is MsgMyQuestItem)
            {
                MsgMyQuestItem t = _quest as MsgMyQuestItem;
                if (t.status == 1)
                {
                    i++;
                }
            }
        }

        return i;
    }

    public bool NeedTutorial()
    {
        bool _need = false;
        foreach (MsgQuestItemBase _quest in this.m_CurrentQuests)
        {
            switch (_quest.quest_id)
            {
                case 400005:
                case 400008:
                case 400011:
                case 400015:
                case 400016:
                case 400017:
                case 400018:
                case 400019:
                case 400064:
                    // The break leaves only the switch; the loop goes on over the remaining quests
                    // but cannot clear the flag.
                    _need = true;
                    break;
            }

        }
        return _need;
    }
}
