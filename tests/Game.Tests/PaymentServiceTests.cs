// 003_Payment: the IxdalorJPTextdata / IxdalorJPService / IxdalorCNLBS services going through the Ixdalor SDK
// stand-in, whose answers come on the next frame.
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
		// The answer is queued, so nothing arrives before the next frame.
		Assert.Null(created);
		Frame();
		Assert.Equal("忍者の村", created.data);

		List<IxdalorText> got = null;
		IxdalorJPTextdata.getEntries("notes", new List<string> { created.id }, l => got = l, e => wrong.Add(e.description));
		Frame();
		Assert.Equal("忍者の村", Assert.Single(got).data);

		bool updated = false;
		IxdalorJPTextdata.updateEntry("notes", created.id, new IxdalorText { data = "里" }, () => updated = true, e => wrong.Add(e.description));
		// Both calls are queued for the same frame. The get already sees "里", so queued answers
		// run in call order.
		IxdalorJPTextdata.getEntries("notes", new List<string> { created.id }, l => got = l, e => wrong.Add(e.description));
		Frame();
		Assert.True(updated);
		Assert.Equal("里", got[0].data);

		bool deleted = false;
		IxdalorError error = null;
		IxdalorJPTextdata.deleteEntry("notes", created.id, () => deleted = true, e => wrong.Add(e.description));
		// Queued after the delete in the same frame, so the entry is already gone and the get
		// fails with 404.
		IxdalorJPTextdata.getEntries("notes", new List<string> { created.id }, l => wrong.Add("found a deleted entry"), e => error = e);
		Frame();
		Assert.True(deleted);
		Assert.Equal(404, error.code);
		// Any error callback in the steps above lands in this list.
		Assert.Empty(wrong);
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
		IxdalorCNLBS.getLocation(l => located++, e => errors.Add(e.code));
		IxdalorCNLBS.updateLocation(l => located++, e => errors.Add(e.code));
		IxdalorCNLBS.getNearbyUsers("1000", new IxdalorOption(), (u, r) => users = u, e => errors.Add(e.code));
		Frame();
		// With no location, both location calls fail with 503. The nearby search still succeeds,
		// with an empty list.
		Assert.Equal(new[] { 503, 503 }, errors);
		Assert.Equal(0, located);
		Assert.Empty(users);
	}
}
