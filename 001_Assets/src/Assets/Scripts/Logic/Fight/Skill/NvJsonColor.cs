using UnityEngine;

// A Color the config tables (effect events, camera effects) keep as JSON: r, g, b, a from 0 to 1.
[System.Serializable]
public class NvJsonColor
{
	public double r;
	public double g;
	public double b;
	public double a = 1.0;

	public NvJsonColor()
	{
	}

	public NvJsonColor(Color c)
	{
		r = c.r;
		g = c.g;
		b = c.b;
		a = c.a;
	}

	public static NvJsonColor black()
	{
		return new NvJsonColor(Color.black);
	}

	// takes the values of src
	public void CopyTo(NvJsonColor src)
	{
		if (src == null)
		{
			return;
		}
		r = src.r;
		g = src.g;
		b = src.b;
		a = src.a;
	}

	public Color ToColor()
	{
		return new Color((float)r, (float)g, (float)b, (float)a);
	}
}
