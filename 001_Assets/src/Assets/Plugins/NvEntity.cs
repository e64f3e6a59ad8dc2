/*
 * Plain data holder pairing a resource name string with two GameObject references.
 */
using UnityEngine;
using NvGlLog;
using NvUtil;
public class NvEntity
{
	public GameObject m_EntityResObj;
	public string m_ResName;
	public GameObject m_ChildEntityResObj;
}
