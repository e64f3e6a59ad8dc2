/*
 * Fetches the list of activities from the server and keeps a countdown for each.
 * requestFetchActiviesList posts a network command. On a successful reply, processActivityList
 * replaces the whole list with new ActivityInfo objects built from the message and its text
 * dictionary, and then the okCallBack delegate is invoked. Each ActivityInfo starts with the
 * seconds left until its start or end, and FixedUpdate advances every countdown from then on, so
 * Timer keeps falling without asking the server again. BonusItemComparer keeps each activity's
 * step bonuses in ascending score order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// activity info object
/// </summary>
public class ActivityInfo
{
    public int m_id;                // activity id
    public string m_title;          // activity title    
    public string m_description;    // activity description
    public string m_detail;         // activity detail define
    public int m_flag;              // activity flag, show any icon or other on title etc.

    public E_ACTIVITY_STATUS m_state = E_ACTIVITY_STATUS.E_NOT_START; // appreciated by server
    public int m_dungeonID;         // show markpoint location on world map.

    // time        
    public int m_startTime;         // activity start open time
    public int m_endTime;           // activity close time        
    public int m_noticeStartTime;   // activity notice start time
    public int m_noticeEndTime;     // activity notice end time

    // material
    public string m_picURL;         // activity icon url
    public string m_reqVersion;     // game version to check faster

    // event Data
    public E_ACTIVITY_TYPE m_type;  // Activity type
    public int m_material;          // Event item
    public int m_selfScore;         // Event pt
    public int m_selfRank;          // Event rank

    public List<RankInfo> m_rankList;   // Event top 10 ranker list

    // Bonus Data
    public SortedList<int, ActivityBonusInfo> m_bonusList;

    // time is float for unity use
    public static uint InvalidID = 0xffffffff;
    /// <summary>
    /// m_countTimer is the number of seconds left when the list was fetched, and m_countElapse is
    /// the local time counted since; Timer is their difference.
    /// </summary>
    public float m_countTimer;
    public float m_countElapse;
    // from server time to real time timer for display

    public float Timer
    {
        get
        {
            return m_countTimer - m_countElapse;
        }
    }

    /// <summary>
    /// Counting stops for ended activities and once the elapsed time reaches the timer, and the
    /// clamp keeps Timer from dropping below 0 here. Example: timer 10, elapsed 9.9 and step 0.2
    /// give 10.1, which is clamped to 10, so Timer shows 0. A negative starting timer is never
    /// advanced.
    /// </summary>
    public void Update(float elapseTime)
    {
        if (m_state == E_ACTIVITY_STATUS.E_END)
        {
            return;
        }

        if (m_countTimer < m_countElapse)
        {
            return;
        }
        // change to real time
        m_countElapse += elapseTime;
        if (m_countElapse > m_countTimer)
        {
            m_countElapse = m_countTimer;
        }
    }
}

public class NvActivityManager : MonoBehaviour
{
    // Localization Manager
    private NvLocalizationManager m_LocalMgr = null;

    private List<ActivityInfo> m_actsList = null;

    public delegate void FetchJsonOkUpdate();
    private FetchJsonOkUpdate m_callbackJsonOk = null;
    
    /// <summary>
    /// Creates the list and looks up the localization singleton once; processActivityList later
    /// uses it to build each activity's detail text.
    /// </summary>
    public NvActivityManager()
    {
        m_actsList = new List<ActivityInfo>();

        m_LocalMgr = Singlton.getInstance(typeof(NvLocalizationManager).ToString()) as NvLocalizationManager;
    }

    /// <summary>
    /// Out-of-range indexes return null instead of throwing.
    /// </summary>
    public ActivityInfo getActivity(int index)
    {
        if (index < 0)
        {
            return null;
        }

        if (index >= m_actsList.Count)
        {
            return null;
        }

        return m_actsList[index];
    }

    public int actsNum
    {
        get
        {
            return m_actsList.Count;
        }
    }

    /// <summary>
    /// Four activities per page, rounded up: 9 activities give 9 / 4 = 2.25, so 3 pages; an empty
    /// list gives 0.
    /// </summary>
    public int pageNum
    {
        get
        {
            return Mathf.CeilToInt((float)m_actsList.Count / 4f);
        }
    }

    /// <summary>
    /// Inside FixedUpdate, Unity's Time.deltaTime returns the fixed timestep, so each countdown
    /// advances by that step on every physics tick.
    /// </summary>
    public void FixedUpdate()
    {
        foreach (ActivityInfo info in m_actsList)
        {
            info.Update(Time.deltaTime);
        }
    }

    /// <summary>
    /// Only one callback is kept: setting it again replaces the previous one, and null disables it.
    /// </summary>
    public FetchJsonOkUpdate okCallBack
    {
        set
        {
            m_callbackJsonOk = value;
        }
    }

    public void requestFetchActiviesList()
    {
        NvNetworkHandler.getInstance().postCommand(91001, OnOK, OnFailed);
    }

    /// <summary>
    /// A missing or unsuccessful message returns before the callback, so listeners are not told.
    /// Any other successful message fires the callback, including ids that are only logged as
    /// unknown.
    /// </summary>
    private void OnOK(uint msgId, object obj, object userObj)
    {
        MsgBase msg = obj as MsgBase;
        if (obj == null || msg.isSuccess == false)
        {
            return;
        }

        switch ((NetworkUtils.ENetworkCmd)msgId)
        {
            case NetworkUtils.ENetworkCmd.eNC_MSG_ACTIVITY_LIST:
                processActivityList(obj as MsgActivityList);
                break;
            default:
                Utility.DebugLogWarning("Activity Receive Error Msg ID :" + msgId);
                break;
        }

        if (m_callbackJsonOk != null)
        {
            m_callbackJsonOk();
        }
    }

    /// <summary>
    /// Failures are only logged: the current list and the callback are left untouched.
    /// </summary>
    private void OnFailed(uint msgId, string errMessage, object userObj)
    {
        Utility.DebugLogError("Fail Return :" + errMessage);
    }

    private void processActivityList(MsgActivityList list)
    {
        if (list == null)
        {
            return;
        }

        // The old list is dropped before rebuilding, so an index used with getActivity before this
        // may point to a different activity afterwards.
        m_actsList.Clear();

        foreach (MsgActivityData item in list.events)
        {
            ActivityInfo info = new ActivityInfo();

            info.m_rankList = new List<RankInfo>();

            // bonuf
            if (item.step_reward != null)
            {
                // The bonus list exists only when the event has step rewards; otherwise
                // m_bonusList stays null and readers must check for it.
                info.m_bonusList = new SortedList<int, ActivityBonusInfo>(new BonusItemComparer());
                foreach (KeyValuePair<string, int> peer in item.step_reward)
                {
                    ActivityBonusInfo bonus = new ActivityBonusInfo();

                    // Reward keys are scores as text, and the values are bonus ids whose texts sit
                    // in the shared dict. Convert.ToInt32 throws on a non-numeric key, and
                    // SortedList.Add throws ArgumentException when two keys give the same score.
                    int score = Convert.ToInt32(peer.Key);
                    int bonusID = peer.Value;
                    string key = bonusID.ToString();

                    bonus.score = score;

                    // dict
                    if (list.dict.ContainsKey(key))
                    {
                        bonus.name = list.dict[key].name;
                        bonus.description = list.dict[key].description;
                    }
                    else
                    {
                        bonus.name = "name no assign";
                        bonus.description = "description no assign";
                    }

                    info.m_bonusList.Add(score, bonus);
                }
            }

            // inform about
            info.m_id = item.event_id;
            // Event ids are looked up in dict by their string form, in the same table that holds
            // the bonus texts.
            string _id = string.Empty + item.event_id;
            info.m_state = (E_ACTIVITY_STATUS)item.status;

            // time
            info.m_startTime = item.start_at;
            info.m_endTime = item.end_at;
            info.m_noticeStartTime = item.notice_start_at;
            info.m_noticeEndTime = item.notice_end_at;

            // dict
            if (list.dict.ContainsKey(_id))
            {
                // The detail text is built only when the event has a dict entry, and otherwise
                // m_detail stays null. It shows the notice window times, not the start and end
                // times.
                info.m_title = list.dict[_id].name;
                info.m_description = list.dict[_id].description;

                // gathering time for detail
                info.m_detail = m_LocalMgr.GetValue("ActivityDesc") + "\n";
                info.m_detail += "    " + info.m_description + "\n\n";
                info.m_detail += "[000000]" + m_LocalMgr.GetValue("ActivityTime") + "\n";
                string start = Utility.TimeDisplay(info.m_noticeStartTime, 14, m_LocalMgr);
                string end = Utility.TimeDisplay(info.m_noticeEndTime, 14, m_LocalMgr);
                info.m_detail += "    " + start + " -- " + end + "\n";
            }
            else
            {
                info.m_title = string.Empty;
                info.m_description = string.Empty;
            }

            // material
            info.m_picURL = item.pic_url;

            // personal Data
            info.m_selfRank = item.position;
            info.m_selfScore = item.score;

            // event Data
            info.m_type = (E_ACTIVITY_TYPE)item.type;
            info.m_material = item.material;

            // relation
            info.m_dungeonID = item.relate_dungeon_id;

            // json record
            info.m_reqVersion = item.req_version;
            info.m_flag = item.flag;

            foreach (MsgActivityRankItem rank in item.top10)
            {
                RankInfo _rank = new RankInfo();
                _rank.name = rank.nickname;
                _rank.score = rank.score;

                info.m_rankList.Add(_rank);
            }

            // change to time gathering
            if (info.m_state == E_ACTIVITY_STATUS.E_NOT_START)
            {
                // start tiem
                info.m_countTimer = updateCountdownTimer(info.m_startTime);
            }
            else if (info.m_state == E_ACTIVITY_STATUS.E_IN_PROCESS)
            {
                // end time
                info.m_countTimer = updateCountdownTimer(info.m_endTime);
            }
            else if (info.m_state == E_ACTIVITY_STATUS.E_END)
            {
                // Ended activities count nothing. A status other than the three handled keeps the
                // default timer of 0.
                info.m_countTimer = 0f;
            }

            m_actsList.Add(info);
        }
    }

    /// <summary>
    /// Converts the seconds left until the given server time to a float by way of its string form.
    /// </summary>
    private float updateCountdownTimer(int dateTime)
    {
        return float.Parse(Utility.GatherLeftSeconds(dateTime).ToString());
    }
}

/// <summary>
/// Plain ascending order: Compare(50, 100) gives -1, so the bonus for 50 points sorts before the
/// one for 100. The starting value 2 is always overwritten.
/// </summary>
class BonusItemComparer : IComparer<int>
{
    public int Compare(int x, int y)
    {
        int result = 2;
        int value1 = x;
        int value2 = y;
        if (value1 > value2)
        {
            result = 1;
        }
        else if (value1 == value2)
        {
            result = 0;
        }
        else
        {
            result = -1;
        }
        return result;
    }
}
