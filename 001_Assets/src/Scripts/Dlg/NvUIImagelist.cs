using UnityEngine;

// A list of images shown together, such as a button's background and its badge; getImage(i) gives the i-th
// (null when there is none): the background (0) and the badge (1). Without images set in the inspector it takes the
// NvUIImages below it, in order.
public class NvUIImagelist : NvUIBase
{
	public NvUIImage[] m_Images = new NvUIImage[2];

	NvUIImage[] Images
	{
		get
		{
			if (m_Images == null || m_Images.Length == 0 || m_Images[0] == null)
			{
				m_Images = GetComponentsInChildren<NvUIImage>(true);
			}
			return m_Images;
		}
	}

	public NvUIImage getImage(int index)
	{
		NvUIImage[] images = Images;
		if (index < 0 || index >= images.Length)
		{
			return null;
		}
		return images[index];
	}

	public int Count
	{
		get { return Images.Length; }
	}

	public override void setVisible(bool flag)
	{
		base.setVisible(flag);
		foreach (NvUIImage image in Images)
		{
			if (image != null)
			{
				image.setVisible(flag);
			}
		}
	}
}
