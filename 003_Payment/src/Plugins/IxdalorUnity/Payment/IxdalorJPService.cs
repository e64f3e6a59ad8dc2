/*
 * Opens a document through IxdalorManager, passing its numeric type as a string.
 */
using UnityEngine;

public class IxdalorJPService{
	public static void openDocument(int documentType, DialogCompleteCallBackLib.onDismiss onDismiss) {
		IxdalorManager.openDocument (documentType.ToString(), onDismiss);
	}
}
