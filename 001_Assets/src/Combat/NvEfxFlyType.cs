// How a flying effect moves to its target (EfxDesc.m_FlyType): the effect table's FlyType.
public enum NvEfxFlyType
{
	EFLY_LINE = (int)FlyType.Line,
	EFLY_PARABOLA = (int)FlyType.Parabola,
}
