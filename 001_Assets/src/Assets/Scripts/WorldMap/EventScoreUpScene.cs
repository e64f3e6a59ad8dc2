public class EventScoreUpScene : UnityEngine.MonoBehaviour
{
    public UILabel m_EventTitle = null;
    public UILabel m_UpScore = null;

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {

    }

    public void SetUpDetail(string title, int score)
    {
        m_EventTitle.text = title;
        // The localized "EventPoints" text is appended directly after the number, with no
        // separator between them.
        m_UpScore.text = score.ToString() + (Singlton.getInstance(typeof(NvLocalizationManager).ToString()) as NvLocalizationManager).GetValue("EventPoints");
    }
}
