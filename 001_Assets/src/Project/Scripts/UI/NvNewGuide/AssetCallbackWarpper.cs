using UnityEngine;

// Wraps an asset load callback for a MonoBehaviour: the callback runs only if its owner is still alive when the
// asset comes (a dialog closed meanwhile does not get it).
internal class AssetCallbackWarpper
{
	private MonoBehaviour m_Owner;
	private AssetBundleLoader.AssetLoadCallbak m_Callback;

	public AssetCallbackWarpper(MonoBehaviour owner, AssetBundleLoader.AssetLoadCallbak callback)
	{
		m_Owner = owner;
		m_Callback = callback;
	}

	public void SingleCallback(object loadObj, AssetLoadHandle args, bool isError)
	{
		if (m_Owner != null && m_Callback != null)
		{
			m_Callback(loadObj, args, isError);
		}
	}
}
