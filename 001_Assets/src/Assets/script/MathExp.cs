/*
 * Two static helpers: a component-wise mean of a list of points, and a rotation matrix turned into
 * a quaternion.
 */
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections.Generic;
using UnityEngine;

public static class MathExp
{
	public static Vector3 GetAverage(List<Vector3> vecs)
	{
		float x = 0;
		float y = 0;
		float z = 0;
		for (int i = 0; i < vecs.Count; i++)
		{
			x += vecs[i].x;
			y += vecs[i].y;
			z += vecs[i].z;
		}
		Vector3 average = Vector3.zero;
		// E.g. (0,0,0) and (2,4,6) give (1,2,3); an empty list gives 0/0, so each component is
		// NaN.
		average.x = x / vecs.Count;
		average.y = y / vecs.Count;
		average.z = z / vecs.Count;

		return average;
	}

	public static Quaternion QuaternionFromMatrix(Matrix4x4 m) 
	{ 
		Quaternion q = new Quaternion();
		// Magnitudes come from diagonal sums, and Max(0, …) keeps rounding from putting a negative
		// under the root; the identity matrix gives w = 1 and x = y = z = 0.
		q.w = Mathf.Sqrt( Mathf.Max( 0, 1 + m[0,0] + m[1,1] + m[2,2] ) ) / 2;  
		q.x = Mathf.Sqrt( Mathf.Max( 0, 1 + m[0,0] - m[1,1] - m[2,2] ) ) / 2;  
		q.y = Mathf.Sqrt( Mathf.Max( 0, 1 - m[0,0] + m[1,1] - m[2,2] ) ) / 2; 
		q.z = Mathf.Sqrt( Mathf.Max( 0, 1 - m[0,0] - m[1,1] + m[2,2] ) ) / 2; 
		// Each sign is copied from the off-diagonal difference, while w stays non-negative.
		q.x *= Mathf.Sign( q.x * ( m[2,1] - m[1,2] ) );
		q.y *= Mathf.Sign( q.y * ( m[0,2] - m[2,0] ) );
		q.z *= Mathf.Sign( q.z * ( m[1,0] - m[0,1] ) );
		return q; 
	}
}
