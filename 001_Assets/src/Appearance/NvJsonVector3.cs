using UnityEngine;

// A Vector3 the config tables (appearance, effect, camera effect) keep as JSON: x, y, z.
[System.Serializable]
public class NvJsonVector3
{
	public double x;
	public double y;
	public double z;

	public NvJsonVector3()
	{
	}

	public NvJsonVector3(Vector3 v)
	{
		x = v.x;
		y = v.y;
		z = v.z;
	}

	public static NvJsonVector3 up()
	{
		return new NvJsonVector3(Vector3.up);
	}

	// takes the values of src
	public void CopyTo(NvJsonVector3 src)
	{
		if (src == null)
		{
			return;
		}
		x = src.x;
		y = src.y;
		z = src.z;
	}

	public Vector3 ToVector3()
	{
		return new Vector3((float)x, (float)y, (float)z);
	}

	public override bool Equals(object obj)
	{
		NvJsonVector3 other = obj as NvJsonVector3;
		return other != null && x == other.x && y == other.y && z == other.z;
	}

	public override int GetHashCode()
	{
		return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
	}
}
