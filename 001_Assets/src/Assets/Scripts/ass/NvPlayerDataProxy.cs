// Proxy slot 1 of NvPlayer (NvProxy.EProxyType.ePT_PlayerData). The player's own data lives on NvPlayer itself
// (SetBaseData from every reply's "owner"); this slot only carries the NvProxy listener registry, and no code of
// the game asks it for anything more.
public class NvPlayerDataProxy : NvProxy
{
}
