/*
 * Runs a one-item purchase and keeps the shown balance text current. Buy only sets the shared
 * static meState, and Update then starts session creation, whose success chains CreateTransaction
 * (command 10010), the debit dialog in ContinueTransaction, CommitTransaction (command 10011) and
 * a final balance fetch, each step setting meState as it goes. Failures in the transaction, debit
 * and commit steps raise m_EventError and put meState back to E_IDOL, while each successful fetch
 * raises the static m_EventOK. Balance text also arrives through MabageBalanceEventManager, and a
 * failed session creation is acted on in Update after a delay.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

//+-----------------------------
using Ixdalor;
using Ixdalor.MiniJSON;
//+-----------------------------
using NvLitJson;

/// <summary>
/// Bill that JsonMapper turns into the itemData field of both transaction commands; state is set to
/// "new" just before the create command.
/// </summary>
public class IxdalorBillItem
{
	public List<IxdalorBillingItem> items = new List<IxdalorBillingItem>();
	public string comment = string.Empty;
	public string state = string.Empty;
}

public class IxdalorBalanceController : MonoBehaviour
{
	public delegate void OnCallBack(string message);
	public enum E_STATE
	{
		E_IDOL,
		E_CHECK_SESSION,
		E_CREATE_SESSION,
		E_WAIT_SESSION,
		E_CREATE_TRANSACTION,
		E_CONTINUE_TRANSACTION,
		E_COMMIT_TRANSACTION
	};

	/// <summary>
	/// Balance text, taken from the first comma field of a fetch result or copied from
	/// IxdalorBalanceControl.valBalance; it has to be static because the static balanceOnSuccess
	/// writes it.
	/// </summary>
	public static string mValBalance = string.Empty;
	/// <summary>
	/// Static, so balanceOnSuccess can reset it and every instance sees the same step.
	/// </summary>
	public static E_STATE meState;
	/// <summary>
	/// Becomes true once any balance other than "--" has been seen; after that a changed balance
	/// also sets m_BalanceUpdated.
	/// </summary>
	public static bool mbGetBalance = false;
	public NvCreateSession mCreateSession = null;

	public static event OnCallBack m_EventOK = null;
	public event OnCallBack m_EventError = null;
	/// <summary>
	/// Set only when the balance changes after one was already got; nothing in this class clears
	/// it.
	/// </summary>
	public static bool m_BalanceUpdated = false;
	
	IxdalorBillItem mBill = new IxdalorBillItem();
	IxdalorBillingItem mBillingItem = new IxdalorBillingItem();
	IxdalorItemData mItemData = new IxdalorItemData();
	
	string mTransactionId = string.Empty;
	string mVerifier = string.Empty;
	bool mHasError = false;
	/// <summary>
	/// Seconds counted since a session error; it starts equal to the interval, so the first error
	/// is handled on the very next frame.
	/// </summary>
	float mErrorRaisingCDTicks = 5;
	float mErrorRaisingInterval = 5;
	/// <summary>
	/// The first error keeps the counter as it is; later errors reset it to 0, so they wait the
	/// full 5 second interval.
	/// </summary>
	bool mErrorRaisingFirstTime = true;
	
	void Start(){
		Utility.DebugLog(" SDK---> IxdalorBalanceControl Start ", null);
		mCreateSession = gameObject.AddComponent<NvCreateSession>();
		// Has to run before SetQuantity, SetPrice or SetName, which overwrite items[0] and fail on
		// an empty list.
		CreateIxdalorItemData();

		NvLocalizationManager lManager = (NvLocalizationManager)Singlton.getInstance("NvLocalizationManager");
		string moneyName = lManager.GetValue("MobaCoin");
		IxdalorBalanceControl.currencyName = moneyName;

		// Shows the balance button only if it is not already up.
		ShowBalanceDialog(new Rect(0, 300, 150, 50));
	}
	
	void Awake(){
		// Removing before adding keeps at most one subscription of each handler from this
		// instance.
		MabageBalanceEventManager.Instance.OnSuccess -= OnGetBalanceCompleteSuccess;
		MabageBalanceEventManager.Instance.OnSuccess += OnGetBalanceCompleteSuccess;
		MabageBalanceEventManager.Instance.OnError -= OnGetBalanceCompleteError;
		MabageBalanceEventManager.Instance.OnError += OnGetBalanceCompleteError;
	}

	void OnGetBalanceCompleteSuccess()
	{
		Utility.DebugLog("IxdalorBalanceController ===> OnGetBalanceCompleteSuccess", null);
		// "--" is treated as no balance; e.g. a first "120" only stores it, and a later "150" also
		// sets m_BalanceUpdated.
		if ( (IxdalorBalanceControl.valBalance != "--") && !mValBalance.Equals(IxdalorBalanceControl.valBalance) )
		{
			if (mbGetBalance)
			{
				// Update Oui on Success
				m_BalanceUpdated = true;
			}
			
			Utility.DebugLog(" SDK---> IxdalorBalanceControl.valBalance = " + IxdalorBalanceControl.valBalance + ", local ---> mValBalance = " + mValBalance, null);	
			mValBalance = IxdalorBalanceControl.valBalance;
			mbGetBalance = true;
			Utility.DebugLog("====>Balance is :"+mValBalance, null);
		}
		// the balance is got also when the button shows what the balance call already gave
		mbGetBalance = mbGetBalance || IxdalorBalanceControl.valBalance != "--";
	}

	void OnGetBalanceCompleteError(string str)
	{
		Utility.DebugLog("IxdalorBalanceController ===> OnGetBalanceCompleteError: " + str, null);
		
		//+--------------------------------
		//+ localizaition
		//+--------------------------------
		
		NvLocalizationManager lManager = (NvLocalizationManager)Singlton.getInstance("NvLocalizationManager");
		string mes = lManager.GetValue("ConnectionFailed");
		// Not getting the balance sends the player back to the title with the localized message.
		NvGame.getInstance().ForceBackToTitle(mes, 0, null);
	}
	
	void Update () {
		#region Auth Retry Mechanism
		if(mHasError){
			mErrorRaisingCDTicks += Time.deltaTime;
			if(mErrorRaisingCDTicks > mErrorRaisingInterval){
				mHasError = false;
				mErrorRaisingCDTicks = 0;
				// With error code 720087 only the flag and counter are reset and the player stays
				// put; any other code returns to the title.
				if(mCreateSession.m_LastErrorCode != 720087) {
					NvLocalizationManager lManager = (NvLocalizationManager)Singlton.getInstance("NvLocalizationManager");
					string mes = lManager.GetValue("VersionError");
					NvGame.getInstance().ForceBackToTitle(mes, 0, null);
					Utility.DebugLogError("Auth Error =======> Auth Error", null);
				}
			}

		}	
		#endregion
		
		switch(meState){
		case E_STATE.E_CREATE_SESSION:
			// Moving to E_WAIT_SESSION first makes CreateSession run once per Buy; the session
			// callbacks take the flow on from there.
			meState = E_STATE.E_WAIT_SESSION;
			mCreateSession.CreateSession();
			// Removing before adding stops repeated buys from stacking duplicate callbacks.
			mCreateSession.mOnSuccess -= OnCreateSessionSuccess;
			mCreateSession.mOnSuccess += OnCreateSessionSuccess;
			mCreateSession.mOnError -= OnCreateSessionError;
			mCreateSession.mOnError += OnCreateSessionError;

			break;
		case E_STATE.E_WAIT_SESSION:
			break;

		}

	}

	void UpdateBalanceButton()
	{	
		Utility.DebugLog("======================>UpdateBalanceButton from Show Bank UI.", null);
		// The result lands in balanceOnSuccess, which also resets meState and raises m_EventOK.
		IxdalorService.getBalance(new BalanceButtonCallBackLib.OnSuccess(balanceOnSuccess), 
								 new BalanceButtonCallBackLib.OnError(IxdalorBalanceControl.BalanceOnError));
	}
	
	public void ShowBalanceDialog( Rect rect ){
		if(!IxdalorBalanceButton.BalanceButtonStatus){
			IxdalorBalanceButton.initWithFrame(rect);
		}
	}
	
	public void CloseBalanceDialog(){
		if(IxdalorBalanceButton.BalanceButtonStatus){
			IxdalorBalanceButton.DismissWithFrame();
		}
	}
	
	void CreateTransaction(){
		meState = E_STATE.E_CREATE_TRANSACTION;
		
		// Takes the argument set of command 10010 and fills itemData; the reply goes to OnCreateOk
		// or OnCreateError.
		NetworkUtils.NetworkArgument net = NvNetworkHandler.getInstance().queryNetworkArgument(10010u);
		mBill.state = "new";
		string json = JsonMapper.ToJson(mBill);
		Utility.DebugLog("CreateTransaction: " + json, null);
		
		net.modifyField ("itemData", json);

		NvNetworkHandler.getInstance().postCommand(10010u, net, OnCreateOk, OnCreateError);
		

	}
	
	void OnCreateOk(uint msgId, object obj, object userObj)
	{
		MsgBase msgBase = obj as MsgBase;	
		// success == 1 means created, and the reply is then read as MsgCreateTransc; any other
		// value raises m_EventError with an empty string.
		if(msgBase.success == 1){
			MsgCreateTransc msg = obj as MsgCreateTransc;
			Utility.DebugLog("=======>MsgCreateTransc SUCCESS!!!!!!!!! " + msg.transactionId, null);
			mTransactionId = msg.transactionId;

			ContinueTransaction();
		}else{
			if (m_EventError != null)
			{
				m_EventError(string.Empty);
			}
			
			meState = E_STATE.E_IDOL;
		}

	}
	
	void OnCreateError(uint msgId, object obj, object userObj)
	{
		Utility.DebugLogError("MsgCreateTransc =======> Error!!!!!!!!!", null);
		
		if (m_EventError != null)
		{
			// The message id is the error text handed to listeners.
			m_EventError(msgId.ToString());
		}
		meState = E_STATE.E_IDOL;
	}

	
	//+------------------------
	// Ixdalor Sample
	//+------------------------
	void ContinueTransaction()
	{
		Utility.DebugLog("ContinueTransaction called", null);
		meState = E_STATE.E_CONTINUE_TRANSACTION;
		// Success goes on to the commit; error and cancel both raise m_EventError and end in
		// E_IDOL.
		IxdalorBankDebit.continueTransaction(mTransactionId, 
			                      		    new BankTranDlgCmpCallBackLib.OnSuccess(BankDbtOnSuccess ), 
			                      		    new BankTranDlgCmpCallBackLib.OnError(BankDbtOnError ),
			                      		    new BankTranDlgCmpCallBackLib.OnCancel(BankDbtDlgOnCancel ) );
		
	}
	

	void BankDbtDlgOnCancel()
	{
		Utility.DebugLog("SampleApp; at C# BankDbtDlgOnCancel :: ", null);
		if (m_EventError != null)
		{
			m_EventError("BankDbtDlgOnCancel");
		}
		meState = E_STATE.E_IDOL;
	}

	void BankDbtOnSuccess(IxdalorTransaction transaction)
	{
		Utility.DebugLog("SampleApp; at C# BankDbtOnSuccess :: " + transaction.ToString(), null);
		// The id returned by the dialog replaces the one from creation and is the one sent in the
		// commit.
		mTransactionId = transaction.id;
		CommitTransaction();

	}
	
	void BankDbtOnError(IxdalorError error)
	{
		Utility.DebugLog("SampleApp; at C# BankDbtOnError :: " + error.description, null);

		if (m_EventError != null)
		{
			m_EventError(error.description);
		}
		meState = E_STATE.E_IDOL;
	}
	
	void CommitTransaction(){
		meState = E_STATE.E_COMMIT_TRANSACTION;
		NetworkUtils.NetworkArgument net = NvNetworkHandler.getInstance().queryNetworkArgument(10011u);
		string json = JsonMapper.ToJson(mBill);
		net.modifyField ("itemData", json);
		net.modifyField ("verifier", mVerifier);
		net.modifyField ("transactionId", mTransactionId);
		// device_id is "1" on Android, "2" on iPhone and "0" on any other platform.
		string device = "0";
		if(Application.platform == RuntimePlatform.Android){
			device = "1";
		}else if(Application.platform == RuntimePlatform.IPhonePlayer){
			device = "2";
		}
		
		net.modifyField ("device_id", device);
		
		NvNetworkHandler.getInstance().postCommand(10011u, net, OnCommitOk, OnCommitError);
	}
	
	void OnCommitOk(uint msgId, object obj, object userObj)
	{
		Utility.DebugLog("=======>MsgCommitTransc SUCCESS!!!!!!!!! " , null);

		// Fetching again after the commit makes balanceOnSuccess store the new balance and raise
		// m_EventOK, which ends the purchase.
		IxdalorService.getBalance( new BalanceButtonCallBackLib.OnSuccess(balanceOnSuccess), 
								new BalanceButtonCallBackLib.OnError(IxdalorBalanceControl.BalanceOnError));
		
	}

	static void balanceOnSuccess(string mes)
	{
		// Only the first comma field is kept, so "350,abc" gives "350"; text without a comma is
		// kept whole.
		string[] tmpbuf = mes.Split(new char[]{','});
		mValBalance = tmpbuf[ 0 ];
		Utility.DebugLog(" SDK---> tmpbuf = " + mValBalance + ", IxdalorBalanceControl.valBalance = " + IxdalorBalanceControl.valBalance + ", local ---> mValBalance = " + mValBalance, null); 
		
		meState = E_STATE.E_IDOL;

		Utility.DebugLog("=======>balanceOnSuccess!!!!!!!!! " + mValBalance, null);
			
		// Fires on every successful fetch, including those from OnEnable and UpdateBalanceButton,
		// not only after a purchase.
		if (m_EventOK != null)
		{
			m_EventOK("Success");
		}
	}
	
	void OnCommitError(uint msgId, object obj, object userObj)
	{
		Utility.DebugLogError("MsgCommitTransc =======> Error!!!!!!!!!", null);
		
		if (m_EventError != null)
		{
			m_EventError(msgId.ToString());
		}

		
		meState = E_STATE.E_IDOL;
	}
	
	void CreateIxdalorItemData()
	{
		// define an IxdalorItemData pass to Ixdalor SDK
		mBillingItem.quantity = 1;
		// Defaults are quantity 1 and price 1; the setters below change quantity, price and name.
		mItemData.id = "200000";
		mItemData.price = 1;
		
		mItemData.name = "Yuan";
		mItemData.description = "This is a Sample test";
		mItemData.imageUrl = "http://hge.dena.jp";
		
		mBillingItem.item = mItemData;
		mBill.items.Add(mBillingItem);
		
		mBill.comment = "buy sth.";
	}
	
	public void SetQuantity(int iQuantity)
	{
		mBillingItem.quantity = iQuantity;
		// Stores the edited item back into the bill's only slot, so the next JSON carries it.
		mBill.items[0] = mBillingItem;
	}

	public void SetPrice(int iPrice)
	{
		mItemData.price = iPrice;
		mBillingItem.item = mItemData;
		mBill.items[0] = mBillingItem;
	}

	public void SetName(string sName)
	{
		mItemData.name = sName;
		mBillingItem.item = mItemData;
		mBill.items[0] = mBillingItem;
	}
	

	public void Buy()
	{
		// Only flags the request; the work starts on the next Update.
		meState = E_STATE.E_CREATE_SESSION;
	}
	
	void CheckSession(){
		
		// Posts command 10013 with no arguments; the reply decides whether a new session is
		// needed.
		NvNetworkHandler.getInstance().postCommand(10013u, (NetworkUtils.NetworkArgument)null, OnSessionCheckOk, OnSessionCheckError);
		meState = E_STATE.E_CHECK_SESSION;
	}
	
	void OnSessionCheckOk(uint msgId, object obj, object userObj){
		MsgBase msg = (MsgBase)obj;
		if(msg.isSuccess){
			MsgChkSession smsg = obj as MsgChkSession;
			Utility.DebugLog("=======> MsgChkSession!!!!!!!!! " + smsg.session_expire, null);
			// session_expire 1 sends meState back to E_CREATE_SESSION so Update builds a new
			// session; otherwise the transaction starts on the current session.
			if(smsg.session_expire == 1){
					meState = E_STATE.E_CREATE_SESSION;
			}else{
				
				CreateTransaction();		
			}

		}else{
			// An unsuccessful reply is only logged, and meState stays E_CHECK_SESSION.
			Utility.DebugLogError("MsgChkSession =======> UnSuccess!!!!!!!!!", null);
		}
		
	}
	
	void OnSessionCheckError(  uint msgId, object obj, object userObj ){
		Utility.DebugLogError("MsgChkSession =======> Error!!!!!!!!!", null);
	}
	
	void OnCreateSessionError(){
		Utility.DebugLog("Create Session Error!!" + mCreateSession.meState.ToString(), null);
		// While an error is pending, further errors are ignored until Update clears the flag.
		if (!mHasError)
		{
			mHasError = true;
			if(mErrorRaisingFirstTime){
				mErrorRaisingFirstTime = false;
			}else{
				mErrorRaisingCDTicks = 0;
			}
			
		}
	}
	
	void OnCreateSessionSuccess(){
		Utility.DebugLog("Create Session Success!!", null);
		// The new session id is stored in NvGame.gSessionToken before the transaction commands are
		// sent.
		NvGame.gSessionToken = mCreateSession.mSession.session_id;
		CreateTransaction();
	}

	void OnDestroy(){
		Utility.DebugLog("Close Balance Dialog", null);
		CloseBalanceDialog();
	}

	void OnApplicationPause (bool bPause)
	{
		Utility.DebugLog("!!!!!!!reset mobge balance !!!!!!!", null);
	}
	

	void OnEnable(){
		// The balance is fetched again each time the component is enabled.
		IxdalorService.getBalance( new BalanceButtonCallBackLib.OnSuccess(balanceOnSuccess), 
								new BalanceButtonCallBackLib.OnError(IxdalorBalanceControl.BalanceOnError));
		Utility.DebugLog(" SDK---> IxdalorBalanceControl Enabled !!! ", null);	
	}
	
}
