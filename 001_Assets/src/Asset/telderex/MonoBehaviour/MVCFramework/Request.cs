// A request handed to ControllerBase.request: a command (SendMessage name and argument) for the controller,
// one view or model (by name) or all of them, processed at once or queued on a channel (m_rc, the index of
// the controller's request queue) and processed one per frame.
public class Request
{
	public enum ERequestType
	{
		eRT_Immediate,
		eRT_Queued,
	}

	public enum ERequestFlag
	{
		eRF_Controller,
		eRF_View,
		eRF_Model,
		eRF_AllViews,
		eRF_AllModels,
	}

	public ERequestType m_rt = ERequestType.eRT_Immediate;
	public ERequestFlag m_rf = ERequestFlag.eRF_Controller;
	public int m_rc = 0;
	public string m_receiverName = string.Empty;
	public string m_commandName = string.Empty;
	public object m_arg = null;

	// a command to send, and a receiver name when it goes to one view or model
	public bool isValid
	{
		get
		{
			if (string.IsNullOrEmpty(m_commandName))
			{
				return false;
			}
			if (m_rf == ERequestFlag.eRF_View || m_rf == ERequestFlag.eRF_Model)
			{
				return !string.IsNullOrEmpty(m_receiverName);
			}
			return true;
		}
	}
}
