/*
 * Component with empty Start and Update methods and no fields.
 */
using UnityEngine;


public class NvActionFinishTagGroup : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
