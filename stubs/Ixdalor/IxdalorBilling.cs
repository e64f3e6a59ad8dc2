// Stand-in for the Ixdalor platform SDK (a Mobage-like SDK; a stand-in, the billing service is not rebuilt): balance,
// balance button and bank debit. BILLING ANSWERS UNPAID: the balance is 0 and a debit is refused through the error
// callback, unless a test set a balance with IxdalorManager.SetBalanceForTest (nothing in the game sets it). The
// transaction's price is on the game server, not here, so a debit with a test balance leaves the balance as it is.
// Answers come on the next frame (IxdalorDispatcher).
using System;
using UnityEngine;

public class IxdalorService
{
	// Answers "<balance>" through BalanceButtonCallBackLib.OnComplete, as the native side does.
	public static void getBalance(BalanceButtonCallBackLib.OnSuccess onSuccess, BalanceButtonCallBackLib.OnError onError)
	{
		BalanceButtonCallBackLib.OnComplete complete = new BalanceButtonCallBackLib.OnComplete();
		complete.SetSuccessCallBack(onSuccess);
		complete.SetErrorCallBack(onError);
		string balance = IxdalorManager.s_Balance.ToString();
		IxdalorDispatcher.Answer(() => complete.GetonSuccess(balance));
	}
}

public class IxdalorBankDebit
{
	// The SDK's payment dialog for a transaction the game server created.
	public static void continueTransaction(string transactionId, BankTranDlgCmpCallBackLib.OnSuccess onSuccess,
		BankTranDlgCmpCallBackLib.OnError onError, BankTranDlgCmpCallBackLib.OnCancel onCancel)
	{
		IxdalorError error = null;
		if (string.IsNullOrEmpty(transactionId)) {
			error = new IxdalorError();
			error.code = 400;
			error.description = "No transaction.";
		} else if (IxdalorManager.s_Balance <= 0) {
			error = new IxdalorError();
			error.code = 402;
			error.description = "Insufficient balance.";
		}
		if (error != null) {
			IxdalorDispatcher.Answer(() => onError(error));
			return;
		}
		IxdalorTransaction transaction = new IxdalorTransaction();
		transaction.id = transactionId;
		IxdalorDispatcher.Answer(() => onSuccess(transaction));
	}
}

// The balance the balance button shows ("--" until it has one).
public class IxdalorBalanceControl
{
	public static string currencyName = string.Empty;
	public static string valBalance = "--";

	static void BalanceOnSuccess(string balance)
	{
		valBalance = balance.Split(',')[0];
		MabageBalanceEventManager.Instance.RaiseSuccess();
	}

	public static void BalanceOnError(IxdalorError error)
	{
		valBalance = "--";
		MabageBalanceEventManager.Instance.RaiseError(error.description);
	}

	internal static void Fetch()
	{
		IxdalorService.getBalance(BalanceOnSuccess, BalanceOnError);
	}
}

// The balance button: while shown, it fetches the balance and reports it through MabageBalanceEventManager.
public class IxdalorBalanceButton
{
	public static bool BalanceButtonStatus;

	public static void initWithFrame(Rect frame)
	{
		BalanceButtonStatus = true;
		IxdalorBalanceControl.Fetch();
	}

	public static void DismissWithFrame()
	{
		BalanceButtonStatus = false;
	}

	public static void update()
	{
		if (BalanceButtonStatus)
			IxdalorBalanceControl.Fetch();
	}
}

public class MabageBalanceEventManager
{
	static MabageBalanceEventManager s_Instance;

	public static MabageBalanceEventManager Instance
	{
		get
		{
			if (s_Instance == null)
				s_Instance = new MabageBalanceEventManager();
			return s_Instance;
		}
	}

	public event Action OnSuccess;
	public event Action<string> OnError;

	internal void RaiseSuccess()
	{
		if (OnSuccess != null)
			OnSuccess();
	}

	internal void RaiseError(string error)
	{
		if (OnError != null)
			OnError(error);
	}
}
