// 002_part (VersionManageLib.cs): the *CallBackLib.OnComplete adapters turn the SDK's answer strings into the
// game's callbacks. Driven directly, as the SDK's dispatcher does.
using System.Collections.Generic;
using Xunit;

public class Part002CallbackTests
{
	/// <summary>
	/// The error answer is JSON, and the code and description are read from it even with an
	/// unrelated key ("extra") next to them.
	/// </summary>
	[Fact]
	public void ErrorJson_ReachesOnError_WithParsedCodeAndDescription()
	{
		IxdalorError got = null;
		BalanceButtonCallBackLib.OnComplete complete = new BalanceButtonCallBackLib.OnComplete();
		complete.SetErrorCallBack(e => got = e);
		complete.GetonError("{\"code\":404,\"description\":\"Not found.\",\"extra\":1}");
		Assert.Equal(404, got.code);
		Assert.Equal("Not found.", got.description);
	}

	/// <summary>
	/// None of these is a complete error object: plain text, JSON cut off after "code", and a bare
	/// number. Each one must still reach onError, with the fixed pair 500 and "Internal error.".
	/// </summary>
	[Theory]
	[InlineData("Network is down")]
	[InlineData("{\"code\":")]
	[InlineData("42")]
	public void MalformedErrorString_FallsBackTo500(string answer)
	{
		IxdalorError got = null;
		TextdataUpdateEntriesCallBackLib.OnComplete complete = new TextdataUpdateEntriesCallBackLib.OnComplete();
		complete.SetErrorCallBack(e => got = e);
		complete.GetonError(answer);
		Assert.Equal(500, got.code);
		Assert.Equal("Internal error.", got.description);
	}

	/// <summary>
	/// A success answer that does not parse is sent to onError with 500. The success callback is
	/// never called, so the game never sees a half-built score.
	/// </summary>
	[Fact]
	public void MalformedSuccessPayload_GoesToOnError500()
	{
		IxdalorError got = null;
		bool succeeded = false;
		LeaderboardGetScoreCallBackLib.OnComplete complete = new LeaderboardGetScoreCallBackLib.OnComplete();
		complete.SetSuccessCallBack(s => succeeded = true);
		complete.SetErrorCallBack(e => got = e);
		complete.GetonSuccess("<html>");
		Assert.False(succeeded);
		Assert.Equal(500, got.code);
	}

	/// <summary>
	/// Keys the answer lacks, imageUrl here, stay null and are not filled with a default.
	/// </summary>
	[Fact]
	public void InventoryItem_MapsFields_MissingKeyStaysNull()
	{
		IxdalorItemData got = null;
		BankInventryCallBackLib.OnComplete complete = new BankInventryCallBackLib.OnComplete();
		complete.SetSuccessCallBack(i => got = i);
		complete.GetonSuccess("{\"id\":\"200000\",\"price\":120,\"name\":\"Yuan\"}");
		Assert.Equal("200000", got.id);
		Assert.Equal(120, got.price);
		Assert.Equal("Yuan", got.name);
		Assert.Null(got.imageUrl);
	}

	[Fact]
	public void TextEntries_SplitOnEntryMarker_AndDecodeUtf8()
	{
		List<IxdalorText> got = null;
		TextdataGetEntriesCallBackLib.OnComplete complete = new TextdataGetEntriesCallBackLib.OnComplete();
		complete.SetSuccessCallBack(l => got = l);
		// The answer is given as UTF-8 bytes widened to chars. The kana only come back if the
		// adapter rebuilds the bytes before decoding. Each "entry::" marker begins one object, so
		// this answer gives two entries.
		complete.GetonSuccess(Utf8Chars("entry::{\"id\":\"1\",\"data\":\"忍者の村\"}entry::{\"id\":\"2\",\"data\":\"b\"}"));
		Assert.Equal(2, got.Count);
		Assert.Equal("忍者の村", got[0].data);
		Assert.Equal("2", got[1].id);

		// An empty answer still calls onSuccess, and with an empty list rather than null.
		complete.GetonSuccess(string.Empty);
		Assert.Empty(got);
	}

	[Fact]
	public void NearbyUsers_ParseUsersAndAge()
	{
		List<IxdalorCNLBSUser> users = null;
		GetNearbyUsersCallBackLib.OnComplete complete = new GetNearbyUsersCallBackLib.OnComplete();
		// Age is accepted both as a quoted string ("21") and as a number (30). The start, count
		// and total parts after the Users section are not checked here.
		complete.SetSuccessCallBack((u, r) => users = u);
		complete.GetonSuccess("{Users::{\"id\":\"7\",\"nickname\":\"kai\",\"age\":\"21\"},{\"id\":\"8\",\"nickname\":\"rin\",\"age\":30}},"
			+ "{start::1},{count::2},{total::5}");
		Assert.Equal(2, users.Count);
		Assert.Equal("kai", users[0].nickname);
		Assert.Equal(21, users[0].age);
		Assert.Equal(30, users[1].age);
	}

	/// <summary>
	/// "35.68,139.76" gives two parts, and an empty answer gives no parts rather than one empty
	/// string.
	/// </summary>
	[Theory]
	[InlineData("35.68,139.76", 2)]
	[InlineData("", 0)]
	public void Location_SplitsOnComma(string answer, int count)
	{
		List<string> got = null;
		GetLocationCallBackLib.OnComplete complete = new GetLocationCallBackLib.OnComplete();
		complete.SetSuccessCallBack(l => got = l);
		complete.GetonSuccess(answer);
		Assert.Equal(count, got.Count);
	}

	[Fact]
	public void TopScores_SplitIntoOneElementPerObject()
	{
		List<IxdalorLeaderboardTopScore> got = null;
		LeaderboardGetTopScoresListCallBackLib.OnComplete complete = new LeaderboardGetTopScoresListCallBackLib.OnComplete();
		complete.SetSuccessCallBack(l => got = l);
		// Three objects joined by commas give three entries, one for each object.
		complete.GetonSuccess("{\"rank\":1},{\"rank\":2},{\"rank\":3}");
		Assert.Equal(3, got.Count);
	}

	// The native side's form of a string: its UTF-8 bytes, one char per byte.
	static string Utf8Chars(string text)
	{
		// Each UTF-8 byte (0–255) becomes the char with that code. Each of the four characters of
		// "忍者の村" takes 3 bytes, so the result is 12 chars long.
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
		char[] chars = new char[bytes.Length];
		for (int i = 0; i < bytes.Length; i++)
			chars[i] = (char)bytes[i];
		return new string(chars);
	}
}
