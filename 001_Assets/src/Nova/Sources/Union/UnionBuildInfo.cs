using System.Collections.Generic;

// What the union build dialog shows, gathered from the guild build, sign and donate replies: whether the player
// may sign/donate today, the donation's coin cost, the descriptions, the members' contributions and what the last
// sign/donation gave.
public class UnionBuildInfo
{
	public bool bCanSign;
	public bool bCanDonate;
	public int donate_mcoin;
	public string strSignDesc;
	public string strDonateDesc;
	public List<UnionBuildItemInfo> rank = new List<UnionBuildItemInfo>();
	public int sign_gold;
	public int sign_wealth;
	public int donate_contribute;
	public int donate_wealth;
}
