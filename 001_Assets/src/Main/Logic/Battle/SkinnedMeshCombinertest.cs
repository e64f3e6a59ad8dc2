using UnityEngine;

// Combines the skinned body parts of an avatar (NvAvatar.CombineBody adds it to the avatar's object) into one
// skinned renderer on the avatar's object, on its first frame: the parts' renderers are switched off, the combined
// one covers their bounds and is shown as m_IsVisable says. m_IsCombiner tells the character view it is done.
public class SkinnedMeshCombinertest : MonoBehaviour
{
	public bool m_IsVisable = true;
	public bool m_IsCombiner = false;

	private SkinnedMeshRenderer m_Combined = null;

	void Start()
	{
		Combine();
	}

	public void Combine()
	{
		if (m_IsCombiner)
		{
			return;
		}

		SkinnedMeshRenderer[] parts = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		m_Combined = gameObject.GetComponent<SkinnedMeshRenderer>();
		if (m_Combined == null)
		{
			m_Combined = gameObject.AddComponent<SkinnedMeshRenderer>();
		}

		bool hasBounds = false;
		Vector3 min = Vector3.zero;
		Vector3 max = Vector3.zero;
		foreach (SkinnedMeshRenderer part in parts)
		{
			if (part == null || part == m_Combined)
			{
				continue;
			}
			Vector3 partMin = part.bounds.center - part.bounds.extents;
			Vector3 partMax = part.bounds.center + part.bounds.extents;
			if (!hasBounds)
			{
				min = partMin;
				max = partMax;
				hasBounds = true;
			}
			else
			{
				min = new Vector3(Mathf.Min(min.x, partMin.x), Mathf.Min(min.y, partMin.y), Mathf.Min(min.z, partMin.z));
				max = new Vector3(Mathf.Max(max.x, partMax.x), Mathf.Max(max.y, partMax.y), Mathf.Max(max.z, partMax.z));
			}
			part.enabled = false;
		}

		if (hasBounds)
		{
			Bounds bounds = new Bounds();
			bounds.center = (min + max) / 2f;
			bounds.extents = (max - min) / 2f;
			m_Combined.bounds = bounds;
		}
		m_Combined.enabled = m_IsVisable;
		m_IsCombiner = true;
	}
}
