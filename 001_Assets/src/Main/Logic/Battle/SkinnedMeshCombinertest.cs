/*
 * Walks every skinned renderer under the avatar, including inactive ones, and switches each off.
 * It gathers their submeshes, bone weights, bones, bind poses and materials into parallel lists.
 * It builds the combined mesh only if the object's own renderer has none yet. Start calls Combine
 * once, and m_IsCombiner turns any later call into a no-op.
 */
using System.Collections.Generic;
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

		List<CombineInstance> combines = new List<CombineInstance>();
		List<BoneWeight> weights = new List<BoneWeight>();
		List<Transform> bones = new List<Transform>();
		List<Matrix4x4> bindposes = new List<Matrix4x4>();
		List<Material> materials = new List<Material>();

		bool hasBounds = false;
		Vector3 min = Vector3.zero;
		Vector3 max = Vector3.zero;
		foreach (SkinnedMeshRenderer part in parts)
		{
			// The object's own renderer shows up in GetComponentsInChildren, so it must not be
			// folded into itself.
			if (part == null || part == m_Combined)
			{
				continue;
			}
			// The union box is kept as min and max corners of each part's world bounds.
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

			Mesh partMesh = part.sharedMesh;
			if (partMesh != null)
			{
				Material[] partMaterials = part.sharedMaterials;
				BoneWeight[] partWeights = partMesh.boneWeights;
				for (int s = 0; s < partMesh.subMeshCount; s++)
				{
					CombineInstance ci = new CombineInstance();
					ci.mesh = partMesh;
					ci.subMeshIndex = s;
					ci.transform = Matrix4x4.identity;
					combines.Add(ci);
					// Weights are shifted by the bones gathered from earlier parts, because
					// AddRange runs after this loop. For example, with 20 earlier bones, index 3
					// becomes 23.
					foreach (BoneWeight w in partWeights)
					{
						BoneWeight o = w;
						o.boneIndex0 += bones.Count;
						o.boneIndex1 += bones.Count;
						o.boneIndex2 += bones.Count;
						o.boneIndex3 += bones.Count;
						weights.Add(o);
					}
					// This keeps one material per submesh: the last material is reused when there
					// are fewer materials than submeshes, and null when there are none.
					materials.Add(partMaterials.Length > 0 ? partMaterials[Mathf.Min(s, partMaterials.Length - 1)] : null);
				}
				bones.AddRange(part.bones);
				bindposes.AddRange(partMesh.bindposes);
			}
		}

		if (m_Combined.sharedMesh == null && combines.Count > 0)
		{
			Mesh mesh = new Mesh();
			// With merging off, each CombineInstance stays its own submesh, so it lines up index
			// by index with materials.
			mesh.CombineMeshes(combines.ToArray(), false, false);
			mesh.boneWeights = weights.ToArray();
			mesh.bindposes = bindposes.ToArray();
			m_Combined.sharedMesh = mesh;
			m_Combined.bones = bones.ToArray();
			m_Combined.sharedMaterials = materials.ToArray();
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
