/*
 * Holds the last selected structure and last finished quest.
 */
using UnityEngine;

public class NvPlayerDataXChange : NvProxy {

	public NvStructure LastSelectedStructure = null;
	public MsgQuestItemBase LastFinisedQuest = null;
	
}
