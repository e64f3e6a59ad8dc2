/*
 * Adds a creator name and two bulletin texts to the union summary, and pairs that brief with a
 * member list as one union's full record.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnionMainBrief : UnionItemInfo
{
	public string creator_name = string.Empty;
	public string bulletin_out = string.Empty;
	public string bulletin_in = string.Empty;

	public UnionMainBrief()
	{
		creator_name = string.Empty;
		bulletin_out = string.Empty;
		bulletin_in = string.Empty;
	}
	
	/// <summary>
	/// This hides the base Clear rather than overriding it, so a call through a UnionItemInfo
	/// reference leaves the three added fields set.
	/// </summary>
	new public void Clear()
	{
		creator_name = string.Empty;
		bulletin_out = string.Empty;
		bulletin_in = string.Empty;
		
		base.Clear();
	}
};

public class UnionMainInfo
{
	public UnionMainBrief brief = new UnionMainBrief();
	public List<UnionMemberInfo> member = new List<UnionMemberInfo>();
};
