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

	[Fact]
	public void Billing_Unpaid_BalanceZeroAndDebitRefused()
	{
		string balance = null;
		IxdalorError error = null;
		IxdalorTransaction transaction = null;
		IxdalorService.getBalance(b => balance = b, e => error = e);
		Frame();
		Assert.Equal("0", balance);

		IxdalorBankDebit.continueTransaction("tx-1", t => transaction = t, e => error = e, () => { });
		Frame();
		Assert.Null(transaction);
		Assert.Equal(402, error.code);
	}

	[Fact]
	public void Billing_WithTestBalance_DebitGoesThrough()
	{
		IxdalorManager.SetBalanceForTest(100);
		try {
			IxdalorTransaction transaction = null;
			IxdalorError error = null;
			IxdalorBankDebit.continueTransaction("tx-2", t => transaction = t, e => error = e, () => { });
			Frame();
			Assert.Null(error);
			Assert.Equal("tx-2", transaction.id);
		} finally {
			IxdalorManager.SetBalanceForTest(0);
		}
	}

	[Theory]
	[InlineData("Hello ninja", true)]
	[InlineData("you SHIT", false)]
	public void Profanity_TrueMeansClean(string text, bool clean)
	{
		bool? got = null;
		IxdalorProfanity.checkProfanity(text, b => got = b, e => { });
		Frame();
		Assert.Equal(clean, got);
	}
}
