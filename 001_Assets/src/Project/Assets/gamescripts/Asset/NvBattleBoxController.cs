/*
 * Maps signed box indices onto a grid of three rows and answers whether a list of boxes shares one
 * row or one column. The sign of an index carries into every row and column result, so a positive
 * box and a negative box never match.
 */
using System.Collections.Generic;
using UnityEngine;

public class NvBattleBoxController : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {

    }

	public bool IsInSameRow (List<int> boxlist)
	{
		// Zero means no row seen yet, so the first box is never compared, and an empty list
		// returns true.
		int lastrow = 0;
		foreach(int box in boxlist)
		{
			int thisrow = GetRowIndex(box);
			if(lastrow != 0 && thisrow != lastrow)
			{
				return false;
			}
			lastrow = thisrow;
		}
		return true;
	}
	
	public bool IsInSameColumn (List<int> boxlist)
	{
		int lastcolumn = 0;
		foreach(int box in boxlist)
		{
			int thiscolumn = GetColumnIndex(box);
			if(lastcolumn != 0 && thiscolumn != lastcolumn)
			{
				return false;
			}
			lastcolumn = thiscolumn;
		}
		
		return true;
	}
	
	public int GetRowIndex(int boxindex)
	{
		int sign = 0;
		int row = 0;
		if(boxindex > 0)
		{
			sign = 1;
		}
		else if(boxindex < 0)
		{
			sign = -1;
		}
		
		int key = Mathf.Abs(boxindex);
		// Rows cycle 1, 2, 3 as the key rises: key 4 gives (6 % 3) + 1 = 1.
		row = ((key+2)%3+1);
		row *= sign;
		return row;
	}
	
	
	public int GetColumnIndex(int boxindex)
	{
		int sign = 0;
		int column = 0;
		if(boxindex > 0)
		{
			sign = 1;
		}
		else if(boxindex < 0)
		{
			sign = -1;
		}
		
		int key = Mathf.Abs(boxindex);
		// There are three boxes per column: keys 1 to 3 give 1 and keys 4 to 6 give 2. Index 0
		// yields 0 because the sign is 0.
		column = (key-1)/3 + 1;
		column *=sign;
		return column;
	}
	
	public int GetRowAttackIndex (int boxid)
	{
		return GetRowIndex(boxid);
	}
	
	public int GetColumnAttackIndex (int boxid)
	{
		int value = GetColumnIndex(boxid);
		
		if(value == 0)
		{
			return 0;
		}
		else 
		{
			// Only the side is kept: any nonzero column becomes 2 or -2.
			return (value>0?2:-2);
		}
	}

}
