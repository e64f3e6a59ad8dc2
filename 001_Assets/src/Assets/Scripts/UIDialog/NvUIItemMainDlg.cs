/// <summary>
/// Item main.
/// </summary> 
public class NvUIItemMainDlg : NvUIDialogBase
{

    
	protected override void OnDlgClose()
	{
		base.OnDlgClose();
		NvGlobalFunc.SetLockLitTime();	
	}
}
