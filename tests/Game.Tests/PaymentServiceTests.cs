// 003_Payment: the IxdalorJPTextdata / IxdalorJPService / IxdalorCNLBS services going through the Ixdalor SDK
// stand-in, whose answers come on the next frame; and billing, which answers unpaid.
// Callbacks only record what they got (the engine may catch what an Update throws); the asserts come after the frame.
using System.Collections.Generic;
using Xunit;

public class PaymentServiceTests
{
	// The next engine frame: the SDK's dispatcher runs the queued answers.
	static void Frame()
	{
		UnityEngine.Engine.Step();
	}

	[Fact]
	public void Textdata_CreateGetUpdateDelete()
	{
		List<string> wrong = new List<string>();
		IxdalorText created = null;
		IxdalorJPTextdata.createEntry("notes", new IxdalorText { data = "忍者の村" }, e => created = e, e => wrong.Add(e.description));
		Assert.Null(created);
		Frame();
		Assert.Equal("忍者の村", created.data);

		List<IxdalorText> got = null;
		IxdalorJPTextdata.getEntries("notes", new List<string> { created.id }, l => got = l, e => wrong.Add(e.description));
		Frame();
		Assert.Equal("忍者の村", Assert.Single(got).data);

		bool updated = false;
		IxdalorJPTextdata.updateEntry("notes", created.id, new IxdalorText { data = "里" }, () => updated = true, e => wrong.Add(e.description));
		IxdalorJPTextdata.getEntries("notes", new List<string> { created.id }, l => got = l, e => wrong.Add(e.description));
		Frame();
		Assert.True(updated);
		Assert.Equal("里", got[0].data);

		bool deleted = false;
		IxdalorError error = null;
		IxdalorJPTextdata.deleteEntry("notes", created.id, () => deleted = true, e => wrong.Add(e.description));
		IxdalorJPTextdata.getEntries("notes", new List<string> { created.id }, l => wrong.Add("found a deleted entry"), e => error = e);
		Frame();
		Assert.True(deleted);
		Assert.Equal(404, error.code);
		Assert.Empty(wrong);
	}

	[Fact]
	public void Textdata_MissingEntryOrGroup_AnswersError()
	{
		List<int> errors = new List<int>();
		int successes = 0;
		IxdalorJPTextdata.updateEntry("notes", "no-such-id", new IxdalorText { data = "x" }, () => successes++, e => errors.Add(e.code));
		IxdalorJPTextdata.deleteEntry("no-such-group", "1", () => successes++, e => errors.Add(e.code));
		IxdalorJPTextdata.createEntry("", new IxdalorText(), e => successes++, e => errors.Add(e.code));
		Frame();
		Assert.Equal(new[] { 404, 404, 400 }, errors);
		Assert.Equal(0, successes);
	}

	[Fact]
	public void OpenDocument_DismissesOnNextFrame()
	{
		bool dismissed = false;
		IxdalorJPService.openDocument(1, () => dismissed = true);
		Assert.False(dismissed);
		Frame();
		Assert.True(dismissed);
	}

	[Fact]
	public void Lbs_NoLocation_NobodyNearby()
	{
		List<int> errors = new List<int>();
		int located = 0;
		List<IxdalorCNLBSUser> users = null;
		IxdalorResult result = null;
		IxdalorCNLBS.getLocation(l => located++, e => errors.Add(e.code));
		IxdalorCNLBS.updateLocation(l => located++, e => errors.Add(e.code));
		IxdalorCNLBS.getNearbyUsers("1000", new IxdalorOption(), (u, r) => { users = u; result = r; }, e => errors.Add(e.code));
		Frame();
		Assert.Equal(new[] { 503, 503 }, errors);
		Assert.Equal(0, located);
		Assert.Empty(users);
		Assert.Equal(0, result.getTotal());
	}

	// The game's own purchase (IxdalorBalanceController.Buy): session, transaction on the game server, the SDK's
	// debit, then the commit. The SDK stand-in answers unpaid: the debit is refused and nothing is committed.
	static string Purchase(GameWorld world)
	{
		IxdalorBalanceController balance = UnityEngine.Engine.PlaceInScene(typeof(IxdalorBalanceController), "Balance") as IxdalorBalanceController;
		UnityEngine.Engine.Step();
		string result = null;
		balance.m_EventError += message => result = "error: " + message;
		IxdalorBalanceController.OnCallBack ok = message => result = "ok: " + message;
		IxdalorBalanceController.m_EventOK += ok;
		try
		{
			balance.SetName("mcoin");
			balance.SetQuantity(10);
			balance.Buy();
			GameWorld.RunUntil(() => result != null);
		}
		finally { IxdalorBalanceController.m_EventOK -= ok; }
		return result;
	}

	static GameWorld BillingWorld()
	{
		return new GameWorld("createSession", "{\"success\":1,\"session_id\":\"s-1\",\"world_list\":{}}",
			"createTransaction", "{\"success\":1,\"transactionId\":\"tx-1\"}", "commitTransaction", "{\"success\":1}");
	}

	[Fact]
	public void Purchase_Unpaid_IsRefusedAndNotCommitted()
	{
		using (GameWorld world = BillingWorld())
		{
			Assert.Equal("error: Insufficient balance.", Purchase(world));
			Assert.Contains("request _slg_createTransaction", world.ServerLog.ToString());
			Assert.DoesNotContain("_slg_commitTransaction", world.ServerLog.ToString());
		}
	}

	[Fact]
	public void Purchase_WithABalanceSetByTheTest_IsCommitted()
	{
		IxdalorManager.SetBalanceForTest(100);
		try
		{
			using (GameWorld world = BillingWorld())
			{
				Assert.Equal("ok: Success", Purchase(world));
				Assert.Contains("transactionId = tx-1", world.ServerLog.ToString());
			}
		}
		finally { IxdalorManager.SetBalanceForTest(0); }
	}
}
