// The guild of the player whose characters a reply lists (MsgCharaList.guild_info); guild_id 0: no guild.
public class CharaGuildInfo
{
	public int guild_id;
	public string guild_name;
	public int position;
}
