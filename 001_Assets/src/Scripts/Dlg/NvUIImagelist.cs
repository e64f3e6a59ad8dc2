using UnityEngine;

// A list of images shown together, such as a button's background and its badge; getImage(i) gives the i-th
// (else its child "Image<i>", null when there is none). Without images set in the inspector it takes the NvUIImages
// below it, in order.
public class NvUIImagelist : NvUIBase
{
	public NvUIImage[] m_Images;

	NvUIImage[] Images
	{
		get
		{
			if (m_Images == null || m_Images.Length == 0)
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
			Transform child = index < 0 ? null : transform.Find("Image" + index);
			return child != null ? child.GetComponent<NvUIImage>() : null;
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
