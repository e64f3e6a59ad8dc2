/*
 * Stages a fight cutscene camera. It records the camera and the selected characters' transforms,
 * then moves those characters onto preset team position Transforms. It then either plays a legacy
 * Animation clip on the camera or, in battle mode, tweens the camera with iTween to frame one
 * watched character. Either path ends in AllOver, which fires the caller's callbacks and, when a
 * wait listener and condition were given, schedules RealAllOver through the timer controller.
 * RealAllOver puts the characters and camera back from the recorded table and restores particle
 * layers, while ResetCameraCompletely runs the callbacks and the restore at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class FightCamAnimCtr : MonoBehaviour
{
	public delegate void OnAnimOver();

	public Camera m_Camera;

	public List<Transform> m_MyTeamPos = new List<Transform>();

	public List<Transform> m_OtherTeamPos = new List<Transform>();

	/// <summary>
	/// Filled by other code with particles and their layer names; RealAllOver sets each particle
	/// back to its stored layer and then empties the table.
	/// </summary>
	public Dictionary<NvParticle, string> m_ParticleList = new Dictionary<NvParticle, string>();

	/// <summary>
	/// Recorded transforms keyed by character index, plus the camera under CAMERAINDEX;
	/// SetPlayersPos fills it and RealAllOver reads it back.
	/// </summary>
	private Dictionary<int, TransRecorder> m_RecorderTable = new Dictionary<int, TransRecorder>();

	[NonSerialized]
	public bool m_IsInBattle;

	private float m_FrontDis = 15.5f;

	private NvFightController m_FightCtr;

	private CamAnimItem m_CurAnim;

	/// <summary>
	/// Key for the camera's entry in m_RecorderTable; the camera is recorded first, so a character
	/// key of 100 in CareTrans would overwrite it.
	/// </summary>
	private int CAMERAINDEX = 100;

	private Vector3 m_StartPos = Vector3.zero;

	private float m_StartTime;

	/// <summary>
	/// Duration in seconds of both the iTween move and the look rotation in PlayWatch.
	/// </summary>
	private float m_Speed = 3f;

	private GameObject m_Character;

	private Vector3 m_lastPostion = Vector3.zero;

	private Vector3 m_lastScale = Vector3.zero;

	private Quaternion m_lastRotation;

	private NvTimerController.OnIsCanDo m_IsCando;

	private NvTimerListener m_WaitForPlayAnimObj;

	public event FightCamAnimCtr.OnAnimOver m_OnAnimOver;

	public event FightCamAnimCtr.OnAnimOver m_OnAnimWhenAnimEnd;

	private void Awake()
	{
		this.m_FightCtr = NvGlobalFunc.GetFightController();
	}

	private void Update()
	{
	}

	public void PlayCameraAnim()
	{
	}

	/// <summary>
	/// Does nothing unless the camera has a legacy Animation component. It stores the animation and
	/// callbacks, stages the characters, then picks clip playback or the watch tween by isInBattle.
	/// </summary>
	public void PlayCameraAnim(CamAnimItem anim, float speed, GameObject character, bool isInBattle = false, FightCamAnimCtr.OnAnimOver callback = null, NvTimerListener obj = null, FightCamAnimCtr.OnAnimOver onAnimWhenAnimEnd = null, NvTimerController.OnIsCanDo Iscando = null)
	{
		if (this.m_Camera.gameObject.animation != null)
		{
			if (this.m_FightCtr == null)
			{
				this.m_FightCtr = NvGlobalFunc.GetFightController();
			}
			Utility.DebugLogWarning("PlayCameraAnim characount: " + anim.CareTrans.Count, null, false);
			this.m_CurAnim = anim;
			this.m_Speed = speed;
			this.m_Character = character;
			this.m_OnAnimWhenAnimEnd = onAnimWhenAnimEnd;
			this.m_IsCando = Iscando;
			this.m_WaitForPlayAnimObj = obj;
			// Removing before adding keeps a single subscription when the same callback is passed
			// again; removing an absent delegate is a no-op.
			if (callback != null)
			{
				this.m_OnAnimOver -= callback;
				this.m_OnAnimOver += callback;
			}
			// Must run before playback so the original transforms are recorded before the
			// characters are moved.
			this.SetPlayersPos(anim.CareTrans);
			this.m_IsInBattle = isInBattle;
			if (!isInBattle)
			{
				this.PlayCamAnim(anim.animname);
			}
			else
			{
				this.PlayWatch();
			}
		}
	}

	private void PlayCamAnim(string animname)
	{
		this.m_Camera.animation.Stop();
		// An empty name falls back to the component's default clip.
		AnimationClip animationClip = (animname == string.Empty) ? this.m_Camera.animation.clip : this.m_Camera.animation.GetClip(animname);
		this.m_StartPos = this.m_Camera.transform.position;
		this.m_StartTime = Time.realtimeSinceStartup;
		// With no clip found nothing plays and no stop listener is attached, so no completion
		// comes from this call.
		if (animationClip != null)
		{
			NvAnimListenStop nvAnimListenStop = this.m_Camera.GetComponent<NvAnimListenStop>();
			if (nvAnimListenStop == null)
			{
				nvAnimListenStop = this.m_Camera.gameObject.AddComponent<NvAnimListenStop>();
			}
			nvAnimListenStop.evtAnimStop -= new NvAnimListenStop.delegateAnimStop(this.CamAnimOver);
			nvAnimListenStop.evtAnimStop += new NvAnimListenStop.delegateAnimStop(this.CamAnimOver);
			// Restarting at time 0 with ClampForever holds the last frame after the clip ends
			// instead of looping or snapping back.
			this.m_Camera.animation[animationClip.name].time = 0f;
			this.m_Camera.animation[animationClip.name].wrapMode = WrapMode.ClampForever;
			this.m_Camera.animation.Play(animationClip.name);
		}
	}

	/// <summary>
	/// Bound to the camera's stop listener so the clip ending leads into AllOver; the clip name and
	/// object are ignored.
	/// </summary>
	private void CamAnimOver(string animname, GameObject obj)
	{
		this.AllOver();
	}

	/// <summary>
	/// Each missing piece (character, its view, current animation or watched spot) ends the
	/// sequence through AllOver at once.
	/// </summary>
	private void PlayWatch()
	{
		this.m_Camera.animation.Stop();
		if (this.m_Character == null)
		{
			this.AllOver();
			return;
		}
		NvCharacterView component = this.m_Character.GetComponent<NvCharacterView>();
		if (component == null)
		{
			this.AllOver();
			return;
		}
		Vector3 boundSizes = component.GetBoundSizes();
		if (this.m_CurAnim == null)
		{
			this.AllOver();
			return;
		}
		Transform trasByPlayerIndex = this.GetTrasByPlayerIndex(this.m_CurAnim.watchindex);
		if (trasByPlayerIndex == null)
		{
			this.AllOver();
			return;
		}
		// Example: with bound sizes (1, 3, 0.5), the watch spot at the origin and m_Character
		// facing +z, the look target is (0, 2, 0) and the camera goes to (0, 2.25, 4) plus
		// forward*1, which is (0, 2.25, 5).
		Vector3 vector = trasByPlayerIndex.position + new Vector3(0f, boundSizes.y * 0.6666667f, 0f);
		Vector3 position = trasByPlayerIndex.position + new Vector3(0f, boundSizes.y * 0.75f, 0f) + new Vector3(0f, 0f, boundSizes.x * 4f) + this.m_Character.transform.forward * boundSizes.z * 2f;
		Hashtable hashtable = new Hashtable();
		hashtable.Add("position", position);
		hashtable.Add("looktarget", vector);
		hashtable.Add("looktime", this.m_Speed);
		hashtable.Add("time", this.m_Speed);
		// iTween calls AllOver when the move completes and OnUpdateWatchAnim on every update, by
		// name on this object.
		hashtable.Add("oncompletetarget", base.gameObject);
		hashtable.Add("oncomplete", "AllOver");
		hashtable.Add("onupdatetarget", base.gameObject);
		hashtable.Add("onupdate", "OnUpdateWatchAnim");
		iTween.MoveTo(this.m_Camera.gameObject, hashtable);
	}

	/// <summary>
	/// On each tween update, hides every staged character other than the watched one that is within
	/// 30 units of the camera, so it does not block the view; RealAllOver makes them visible again.
	/// </summary>
	private void OnUpdateWatchAnim()
	{
		foreach (KeyValuePair<int, Transform> current in this.m_CurAnim.CareTrans)
		{
			float magnitude = (current.Value.position - this.m_Camera.transform.position).magnitude;
			if ((current.Value.position - this.m_Camera.transform.position).magnitude < 30f && current.Key != this.m_CurAnim.watchindex)
			{
				NvCharacterView component = current.Value.root.gameObject.GetComponent<NvCharacterView>();
				component.SetVisable(false);
			}
		}
	}

	/// <summary>
	/// Immediate teardown: it fires the end-of-animation and completion callbacks, clears them,
	/// then restores the characters and camera without waiting on the timer.
	/// </summary>
	public void ResetCameraCompletely()
	{
		if (this.m_WaitForPlayAnimObj != null && this.m_OnAnimWhenAnimEnd != null)
		{
			this.m_OnAnimWhenAnimEnd();
			this.m_WaitForPlayAnimObj = null;
		}
		if (this.m_OnAnimOver != null)
		{
			this.m_OnAnimOver();
			this.m_OnAnimOver = null;
		}
		this.RealAllOver(null);
	}

	/// <summary>
	/// Completion handler for both paths. It does not restore transforms itself; that happens only
	/// through the timer when a wait listener and condition are set, or through
	/// ResetCameraCompletely.
	/// </summary>
	private void AllOver()
	{
		if (this.m_WaitForPlayAnimObj != null && this.m_OnAnimWhenAnimEnd != null)
		{
			this.m_OnAnimWhenAnimEnd();
		}
		if (this.m_WaitForPlayAnimObj != null && this.m_IsCando != null)
		{
			NvTimerController nvTimerController = Singlton.getInstance("NvTimerController") as NvTimerController;
			// RealAllOver runs later under the timer controller, which receives the stored
			// condition along with the listener.
			nvTimerController.SetTimer(this.m_WaitForPlayAnimObj, new NvTimerController.OnCallBack(this.RealAllOver), null, this.m_IsCando, null);
		}
		if (this.m_OnAnimOver != null)
		{
			// Completion callbacks are one-shot: the event is cleared after it fires.
			this.m_OnAnimOver();
			this.m_OnAnimOver = null;
		}
	}

	/// <summary>
	/// Undoes SetPlayersPos: each cared character is shown, returned to the FightPlayer layer and
	/// given its recorded position, rotation and scale, then the camera gets its recorded
	/// transform. Clearing m_CurAnim makes a second call skip this block.
	/// </summary>
	private void RealAllOver(object arg)
	{
		this.m_Camera.animation.Stop();
		if (this.m_CurAnim != null)
		{
			foreach (KeyValuePair<int, Transform> current in this.m_CurAnim.CareTrans)
			{
				GameObject objByBoxIndex = this.m_FightCtr.GetObjByBoxIndex(current.Key);
				if (objByBoxIndex != null)
				{
					NvCharacterView component = objByBoxIndex.GetComponent<NvCharacterView>();
					if (component != null)
					{
						component.SetVisable(true);
						component.SetLayer("FightPlayer");
						component.transform.position = this.m_RecorderTable[current.Key].pos;
						component.transform.rotation = this.m_RecorderTable[current.Key].rot;
						component.transform.localScale = this.m_RecorderTable[current.Key].scale;
					}
				}
			}
			this.m_Camera.transform.position = this.m_RecorderTable[this.CAMERAINDEX].pos;
			this.m_Camera.transform.rotation = this.m_RecorderTable[this.CAMERAINDEX].rot;
			this.m_Camera.transform.localScale = this.m_RecorderTable[this.CAMERAINDEX].scale;
			this.m_CurAnim = null;
			this.m_RecorderTable.Clear();
		}
		this.m_IsInBattle = false;
		foreach (KeyValuePair<NvParticle, string> current2 in this.m_ParticleList)
		{
			current2.Key.SetLayer(current2.Value);
		}
		this.m_ParticleList.Clear();
	}

	/// <summary>
	/// Same per-character restore as the loop in RealAllOver, without touching the camera or
	/// clearing the table.
	/// </summary>
	private void ResetPlayersPos(Dictionary<int, Transform> CareTrans)
	{
		foreach (KeyValuePair<int, Transform> current in CareTrans)
		{
			GameObject objByBoxIndex = this.m_FightCtr.GetObjByBoxIndex(current.Key);
			if (objByBoxIndex != null)
			{
				NvCharacterView component = objByBoxIndex.GetComponent<NvCharacterView>();
				if (component != null)
				{
					component.SetVisable(true);
					component.SetLayer("FightPlayer");
					component.transform.position = this.m_RecorderTable[current.Key].pos;
					component.transform.rotation = this.m_RecorderTable[current.Key].rot;
					component.transform.localScale = this.m_RecorderTable[current.Key].scale;
				}
			}
		}
	}

	/// <summary>
	/// Clears old records, records the camera under CAMERAINDEX and each character found by box
	/// index, then moves each character onto its matching team Transform on the BattleScene layer.
	/// </summary>
	private void SetPlayersPos(Dictionary<int, Transform> CareTrans)
	{
		this.m_RecorderTable.Clear();
		this.m_RecorderTable[this.CAMERAINDEX] = new TransRecorder(this.m_Camera.transform);
		foreach (KeyValuePair<int, Transform> current in CareTrans)
		{
			GameObject objByBoxIndex = this.m_FightCtr.GetObjByBoxIndex(current.Key);
			NvCharacterView component = objByBoxIndex.GetComponent<NvCharacterView>();
			if (component != null)
			{
				TransRecorder value = new TransRecorder(component.transform);
				this.m_RecorderTable[current.Key] = value;
			}
			Transform trasByPlayerIndex = this.GetTrasByPlayerIndex(current.Key);
			if (trasByPlayerIndex != null)
			{
				component.SetLayer("BattleScene");
				component.transform.position = trasByPlayerIndex.position;
				component.transform.rotation = trasByPlayerIndex.rotation;
				Vector3 localScale = component.transform.localScale;
				// Scale is multiplied per axis: a character scale of (0.5, 0.5, 0.5) on a spot
				// scaled (2, 2, 2) becomes (1, 1, 1); RealAllOver puts the recorded scale back.
				component.transform.localScale = new Vector3(trasByPlayerIndex.localScale.x * localScale.x, trasByPlayerIndex.localScale.y * localScale.y, trasByPlayerIndex.localScale.z * localScale.z);
			}
			else
			{
				// A character with no matching spot stays where it is, and only an error is
				// logged.
				Utility.DebugLogError("==>>> trasnow==null   pair.Key: " + current.Key, null, false);
			}
		}
	}

	/// <summary>
	/// Maps indices 1..9 to m_MyTeamPos[0..8] and -1..-9 to m_OtherTeamPos[0..8]; 0 and anything
	/// beyond ±9 give null. Example: -3 gives -(-3+1) = 2, the third enemy spot.
	/// </summary>
	private Transform GetTrasByPlayerIndex(int index)
	{
		if (index > 0)
		{
			int num = index - 1;
			if (num >= 0 && num < 9)
			{
				return this.m_MyTeamPos[num];
			}
		}
		else if (index < 0)
		{
			int num2 = -(index + 1);
			if (num2 >= 0 && num2 < 9)
			{
				return this.m_OtherTeamPos[num2];
			}
		}
		return null;
	}
}
