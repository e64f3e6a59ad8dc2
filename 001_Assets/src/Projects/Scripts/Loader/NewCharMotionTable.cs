/*
 * A serializable twin of CharMotionTable that stores the character id and its motion map. Implicit
 * conversions copy both fields in each direction, and a null table converts to null.
 */
using System;

[Serializable]
public class NewCharMotionTable 
{
    /// <summary>
    /// A concrete, non-generic subclass gives the generic dictionary a type that Unity can
    /// serialize.
    /// </summary>
    [Serializable]
    public class CharMotionSDictionary : ScriptableDictionary<string, MotionDesc>
    {

    }

	public int m_CharId;
	public CharMotionSDictionary m_CharMotionMap = new CharMotionSDictionary();

    public static implicit operator NewCharMotionTable(CharMotionTable oldTable)
    {
        if (oldTable == null)
            return null;

        NewCharMotionTable resultTable = new NewCharMotionTable()
        {
            m_CharId = oldTable.m_CharId,
            m_CharMotionMap = ScriptableDictionary<string, MotionDesc>.ToScriptDic<CharMotionSDictionary>(oldTable.m_CharMotionMap)
        };
        return resultTable;
    }
    public static implicit operator CharMotionTable(NewCharMotionTable newTable)
    {
        if (newTable == null)
            return null;

        CharMotionTable resultTable = new CharMotionTable()
        {
            m_CharId = newTable.m_CharId,
            m_CharMotionMap = newTable.m_CharMotionMap.ToDictionary()
        };
        return resultTable;
    }
}
