// Reply of entering a battle from the map (getBattleScene): the scene to load (its file in res_filename).
public class MsgEnterBattleScene : MsgBase
{
	public CommonRes scene;
}
