/*
 * Draws a number of up to seven decimal digits, using one image per digit whose sprite is named by
 * the digit itself. Setting mNumber splits the value into seven place digits and makes every slot
 * visible. It then fills the slots and hides the unused ones according to pivot. Left packs the
 * significant digits into the lowest slots, while Right keeps each digit in its own place slot and
 * hides the leading ones. mColor tints every slot, and setVisible spreads visibility through the
 * child widgets.
 */
using System.Collections.Generic;
using UnityEngine;

public class NvImgNumber : NvUIBase
{
	public enum ANCHOR {
		Left,
		Right
	}
	private int _mNumber;
	private Color _mColor;
	public ANCHOR pivot = ANCHOR.Left;
	/// <summary>
	/// Slot 0 holds the millions digit and slot 6 the units. The setter indexes slots 0 to 6
	/// directly, so all seven images must be assigned before a number is set.
	/// </summary>
	public List<NvUIImage> mImgNumber = new List<NvUIImage>(new NvUIImage[7]);

	public int mNumber
	{
		get
		{
			return _mNumber;
		}

		set
		{
			_mNumber = value;
			// Place digits, most significant first. Example: 4052 gives 0,0,0,4,0,5,2.
			int[] num = new int[7];
			num[0] = _mNumber/1000000;
			num[1] = (_mNumber/100000)%10;
			num[2] = (_mNumber/10000)%10;
			num[3] = (_mNumber/1000)%10;
			num[4] = (_mNumber/100)%10;
			num[5] = (_mNumber/10)%10;
			num[6] = _mNumber%10;

			// Every slot is reshown first, so slots hidden by a previous, shorter number come
			// back. This also reshows digits after setVisible(false) was called on the whole
			// control.
			for(int i=0; i<mImgNumber.Count; i++)
			{
				mImgNumber[i].setVisible(true);
			}

			if( pivot == ANCHOR.Left )
			{
				// Each branch finds the first nonzero place digit and shifts from there into slot
				// 0. With 4052, slots 0 to 3 show 4,0,5,2 and slots 4 to 6 are hidden.
				if( num[0]>0 )
				{
					mImgNumber[0].spriteName = string.Empty+num[0];
					mImgNumber[1].spriteName = string.Empty+num[1];
					mImgNumber[2].spriteName = string.Empty+num[2];
					mImgNumber[3].spriteName = string.Empty+num[3];
					mImgNumber[4].spriteName = string.Empty+num[4];
					mImgNumber[5].spriteName = string.Empty+num[5];
					mImgNumber[6].spriteName = string.Empty+num[6];
				}
				else if( num[0] == 0 && num[1] > 0 )
				{
					mImgNumber[0].spriteName = string.Empty+num[1];
					mImgNumber[1].spriteName = string.Empty+num[2];
					mImgNumber[2].spriteName = string.Empty+num[3];
					mImgNumber[3].spriteName = string.Empty+num[4];
					mImgNumber[4].spriteName = string.Empty+num[5];
					mImgNumber[5].spriteName = string.Empty+num[6];
					mImgNumber[6].setVisible(false);
				}
				else if( num[0] == 0 && num[1] == 0 && num[2] >0 )
				{
					mImgNumber[0].spriteName = string.Empty+num[2];
					mImgNumber[1].spriteName = string.Empty+num[3];
					mImgNumber[2].spriteName = string.Empty+num[4];
					mImgNumber[3].spriteName = string.Empty+num[5];
					mImgNumber[4].spriteName = string.Empty+num[6];
					mImgNumber[5].setVisible(false);
					mImgNumber[6].setVisible(false);
				}
				else if( num[0] == 0 && num[1] == 0 && num[2] == 0 && num[3] >0 )
				{
					mImgNumber[0].spriteName = string.Empty+num[3];
					mImgNumber[1].spriteName = string.Empty+num[4];
					mImgNumber[2].spriteName = string.Empty+num[5];
					mImgNumber[3].spriteName = string.Empty+num[6];
					mImgNumber[4].setVisible(false);
					mImgNumber[5].setVisible(false);
					mImgNumber[6].setVisible(false);
				}
				else if( num[0] == 0 && num[1] == 0 && num[2] == 0 && num[3] == 0 && num[4] >0 )
				{
					mImgNumber[0].spriteName = string.Empty+num[4];
					mImgNumber[1].spriteName = string.Empty+num[5];
					mImgNumber[2].spriteName = string.Empty+num[6];
					mImgNumber[3].setVisible(false);
					mImgNumber[4].setVisible(false);
					mImgNumber[5].setVisible(false);
					mImgNumber[6].setVisible(false);
				}
				else if( num[0] == 0 && num[1] == 0 && num[2] == 0 && num[3] == 0 && num[4] == 0 && num[5] >0 )
				{
					mImgNumber[0].spriteName = string.Empty+num[5];
					mImgNumber[1].spriteName = string.Empty+num[6];
					mImgNumber[2].setVisible(false);
					mImgNumber[3].setVisible(false);
					mImgNumber[4].setVisible(false);
					mImgNumber[5].setVisible(false);
					mImgNumber[6].setVisible(false);
				}
				else if( num[0] == 0 && num[1] == 0 && num[2] == 0 && num[3] == 0 && num[4] == 0 && num[5] == 0 && num[6] >= 0 )
				{
					mImgNumber[0].spriteName = string.Empty+num[6];
					mImgNumber[1].setVisible(false);
					mImgNumber[2].setVisible(false);
					mImgNumber[3].setVisible(false);
					mImgNumber[4].setVisible(false);
					mImgNumber[5].setVisible(false);
					mImgNumber[6].setVisible(false);
				}
			}
			else if( pivot == ANCHOR.Right )
			{
				// Right keeps each digit at its place slot and hides only the leading zero slots,
				// so the units digit always sits in slot 6. With 4052, slots 0 to 2 are hidden and
				// slots 3 to 6 show 4,0,5,2.
				if( num[0]>0 )
				{
					mImgNumber[0].spriteName = string.Empty+num[0];
					mImgNumber[1].spriteName = string.Empty+num[1];
					mImgNumber[2].spriteName = string.Empty+num[2];
					mImgNumber[3].spriteName = string.Empty+num[3];
					mImgNumber[4].spriteName = string.Empty+num[4];
					mImgNumber[5].spriteName = string.Empty+num[5];
					mImgNumber[6].spriteName = string.Empty+num[6];
				}
				else if( num[0] == 0 && num[1] > 0 )
				{
					mImgNumber[0].setVisible(false);
					mImgNumber[1].spriteName = string.Empty+num[1];
					mImgNumber[2].spriteName = string.Empty+num[2];
					mImgNumber[3].spriteName = string.Empty+num[3];
					mImgNumber[4].spriteName = string.Empty+num[4];
					mImgNumber[5].spriteName = string.Empty+num[5];
					mImgNumber[6].spriteName = string.Empty+num[6];
				}
				else if( num[0] == 0 && num[1] == 0 && num[2] >0 )
				{
					mImgNumber[0].setVisible(false);
					mImgNumber[1].setVisible(false);
					mImgNumber[2].spriteName = string.Empty+num[2];
					mImgNumber[3].spriteName = string.Empty+num[3];
					mImgNumber[4].spriteName = string.Empty+num[4];
					mImgNumber[5].spriteName = string.Empty+num[5];
					mImgNumber[6].spriteName = string.Empty+num[6];
				}
				else if( num[0] == 0 && num[1] == 0 && num[2] == 0 && num[3] >0 )
				{
					mImgNumber[0].setVisible(false);
					mImgNumber[1].setVisible(false);
					mImgNumber[2].setVisible(false);
					mImgNumber[3].spriteName = string.Empty+num[3];
					mImgNumber[4].spriteName = string.Empty+num[4];
					mImgNumber[5].spriteName = string.Empty+num[5];
					mImgNumber[6].spriteName = string.Empty+num[6];
				}
				else if( num[0] == 0 && num[1] == 0 && num[2] == 0 && num[3] == 0 && num[4] >0 )
				{
					mImgNumber[0].setVisible(false);
					mImgNumber[1].setVisible(false);
					mImgNumber[2].setVisible(false);
					mImgNumber[3].setVisible(false);
					mImgNumber[4].spriteName = string.Empty+num[4];
					mImgNumber[5].spriteName = string.Empty+num[5];
					mImgNumber[6].spriteName = string.Empty+num[6];
				}
				else if( num[0] == 0 && num[1] == 0 && num[2] == 0 && num[3] == 0 && num[4] == 0 && num[5] >0 )
				{
					mImgNumber[0].setVisible(false);
					mImgNumber[1].setVisible(false);
					mImgNumber[2].setVisible(false);
					mImgNumber[3].setVisible(false);
					mImgNumber[4].setVisible(false);
					mImgNumber[5].spriteName = string.Empty+num[5];
					mImgNumber[6].spriteName = string.Empty+num[6];
				}
				else if( num[0] == 0 && num[1] == 0 && num[2] == 0 && num[3] == 0 && num[4] == 0 && num[5] == 0 && num[6] >= 0 )
				{
					mImgNumber[0].setVisible(false);
					mImgNumber[1].setVisible(false);
					mImgNumber[2].setVisible(false);
					mImgNumber[3].setVisible(false);
					mImgNumber[4].setVisible(false);
					mImgNumber[5].setVisible(false);
					mImgNumber[6].spriteName = string.Empty+num[6];
				}
			}

		}
	}

	public Color mColor
	{
		get
		{
			return _mColor;
		}

		set
		{
			// The colour is stored and pushed to every slot in the list, including slots currently
			// hidden by a short number.
			_mColor = value;
			foreach( var i in mImgNumber )
			{
				i.spriteColor = _mColor;
			}
		}
	}

	/// <summary>
	/// Called by Utility.enumWidgets for each visited transform, with the visibility flag passed as
	/// args. A transform carrying an NvUIBase gets its own setVisible call and true is returned.
	/// Otherwise its collider, if present, and its GameObject are toggled directly and false is
	/// returned.
	/// </summary>
	private bool setVisibleCallback(Transform tr, object args)
	{
		bool flag = (bool)args;
		NvUIBase control = tr.GetComponent<NvUIBase>();
		if (control != null) {
			control.setVisible(flag);
			return true;
		} else {
			if (tr.collider != null)
				tr.collider.enabled = flag;
			tr.gameObject.active = flag;
		}
		return false;
	}
	
	public override void setVisible(bool flag)
	{
		// The base state is set first, then the flag is pushed through the widget hierarchy under
		// this transform.
		base.setVisible(flag);
		Utility.enumWidgets(transform, new Utility.widgetCallback(setVisibleCallback), flag);
	}
}
