// The states of a buff instance (BuffInstance.m_Buffstate) under the names FinishTagGroup uses: ToRemove is a buff
// whose end the server sent (BuffState.BF_OVER); its finish tags are over at once.
public static class eStateofBuff
{
	public const BuffState ToRemove = BuffState.BF_OVER;
}
