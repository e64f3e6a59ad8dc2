/*
 * Turns incoming payloads into typed results and hands them to delegates that the caller supplies,
 * with one small OnComplete class per operation, each in its own namespace. A caller creates an
 * OnComplete and registers its delegates through the Set...CallBack methods. Later, the matching
 * Geton... method is invoked with a payload, usually a string. That method ignores the payload,
 * passes it through, parses it with LitJson's JsonMapper, or splits it by hand before parsing, and
 * then calls the delegate. Instances share no state: each holds only its own delegates, so the
 * setters must run first, because invoking an unset delegate throws NullReferenceException.
 */
using LitJson;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace BankInventryCallBackLib {
	/// <summary>
	/// Decodes an item payload into IxdalorItemData for the success delegate, and an error payload
	/// into IxdalorError for the error delegate.
	/// </summary>
	public class OnComplete {
		
		/// <summary>
		/// Both delegates start null and stay null until the setters run; the Geton methods call
		/// them without any null check.
		/// </summary>
		private OnSuccess onSuccess;
		private OnError   onError;	
		
		public OnComplete() {}
		
		public void SetSuccessCallBack( OnSuccess del ){
			onSuccess = del;
		}
		
		public void SetErrorCallBack( OnError del ){
			onError = del;
		}
		
		public void GetonSuccess(string key){
			// No try here: if the string is not JSON that JsonMapper can map to IxdalorItemData,
			// the exception propagates to the caller and onSuccess is not invoked.
			IxdalorItemData bs = JsonMapper.ToObject<IxdalorItemData>(key);
			onSuccess( bs );
		}
		
		/// <summary>
		/// Decodes the error payload; if decoding throws, the catch builds a fallback error, so the
		/// error delegate is still reached when the payload is malformed.
		/// </summary>
		public void GetonError(string key){
			IxdalorError mbe;
			// The try also encloses the onError call, so an exception thrown inside the handler
			// lands in the catch and the handler is called a second time, with the fallback error.
			try{
				mbe = JsonMapper.ToObject<IxdalorError>(key);
				onError( mbe );
			}catch{
				mbe = new IxdalorError();
				// The fallback carries code 500 and a fixed description; nothing from the
				// unreadable payload is kept.
				mbe.code = 500;
				mbe.description = "Internal error.";
				onError( mbe );
			}
		}
	}
}

namespace BalanceButtonCallBackLib {
    /// <summary>
    /// Passes the success payload through untouched as a string; only the error payload is decoded.
    /// </summary>
    public class OnComplete {

        /*** Member ***/
        private OnSuccess onSuccess;
        private OnError   onError;

        /*** Constructor ***/
        public OnComplete() { }

        /*** Setter ***/
        public void SetSuccessCallBack(OnSuccess del) { onSuccess = del; }
        public void SetErrorCallBack(OnError del) { onError = del; }

        /*** Getter ***/
        public void GetonSuccess(string key){
            onSuccess(key);
        }

        /// <summary>
        /// Same decode-with-fallback handling as the inventory class: a parse failure, or an
        /// exception from the handler, produces a code 500 IxdalorError.
        /// </summary>
        public void GetonError(string key){
			IxdalorError mbe;
			try{
				mbe = JsonMapper.ToObject<IxdalorError>(key);
                onError(mbe);
            }
            catch{
                mbe = new IxdalorError();
                mbe.code=500;
                mbe.description="Internal error.";
                onError(mbe);
            }
        }
    }
}

namespace LogoutCallBackLib {
    /// <summary>
    /// Neither outcome carries data: the string arguments are accepted but ignored, and both
    /// delegates are called with no arguments.
    /// </summary>
    public class OnComplete {

        /*** Member ***/
        private OnSuccess onSuccess;
        private OnCancel  onCancel;

        /*** Constructor ***/
        public OnComplete() { }

        /*** Setter ***/
        public void SetSuccessCallBack(OnSuccess del) { onSuccess = del; }
        public void SetCancelCallBack(OnCancel del) { onCancel = del; }

        /*** Getter ***/
        public void GetonSuccess(string key){
            onSuccess();
        }

        /// <summary>
        /// This class has no error path; cancel is the only alternative to success.
        /// </summary>
        public void GetonCancel(string key){
            onCancel();
        }
    }
}

namespace TextdataGetEntriesCallBackLib {
    /// <summary>
    /// Splits a payload of several JSON objects, each prefixed by "entry::", into a list of
    /// IxdalorText.
    /// </summary>
    public class OnComplete {

        /*** Member ***/
        private OnSuccess onSuccess;
        private OnError   onError;

        /*** Constructor ***/
        public OnComplete() { }

        /*** Setter ***/
        public void SetSuccessCallBack(OnSuccess fnc){ onSuccess = fnc; } 
        public void SetErrorCallBack(OnError fnc)     { onError = fnc; }
        
        /*** Getter ***/
        public void GetonSuccess(string utf8string){
            // The raw argument first goes through IxdalorDispatcher.UTF8ToUnicode, and all
            // searching below works on that result.
            string str = IxdalorDispatcher.UTF8ToUnicode(utf8string);
            List<IxdalorText> ltr = new List<IxdalorText>();
            
            int head,tail;
            string utility = "";
            IxdalorText text;
            // Each pass strips one marker and parses the text up to the next marker. The loop
            // needs more than 8 characters, the 7-character marker plus at least two more, so an
            // empty input gives an empty list. Trace for "entry::{a}entry::{b}": head 0, and
            // removal leaves "{a}entry::{b}"; tail is 3, "{a}" is parsed and the first 3
            // characters are dropped; the next pass parses "{b}" from "entry::{b}".
            while(str.Length > 8){
                head = str.IndexOf("entry::");
                if( head < 0 ){ break; }
                // After the first pass the remainder starts with a marker, because the previous
                // pass cut exactly up to it. So head is 0 and Remove drops just the 7 marker
                // characters.
                str = str.Remove(head, 7+head);
                tail = str.IndexOf("entry::");
                // When no further marker exists, this is the last entry and the whole remainder is
                // parsed.
                if( tail < 0 ){
                    text = JsonMapper.ToObject<IxdalorText>(str);
                    ltr.Add(text);
                    break;
                }
                utility = str.Substring( 0, tail );
                text = JsonMapper.ToObject<IxdalorText>(utility);
                ltr.Add(text);
                // Drops the parsed entry so that the next marker sits at index 0.
                str = str.Remove(0, tail );
            }

            // Parse failures are not caught anywhere in this method; a JsonMapper exception leaves
            // before onSuccess runs.
            onSuccess(ltr);
        }

        /// <summary>
        /// Same fallback-to-500 decoding as the other error handlers that use try/catch.
        /// </summary>
        public void GetonError(string err){
			IxdalorError mbe;
			try{
				mbe = JsonMapper.ToObject<IxdalorError>(err);
                onError(mbe);
            }
            catch{
                mbe = new IxdalorError();
                mbe.code=500;
                mbe.description="Internal error.";
                onError(mbe);
            }
        }

    }
}

namespace TextdataCreateEntriesCallBackLib {
    /// <summary>
    /// Decodes the single text entry returned by a create.
    /// </summary>
    public class OnComplete {

        /*** Member ***/
        private OnSuccess onSuccess;
        private OnError   onError;

        /*** Constructor ***/
        public OnComplete() { }

        /*** Setter ***/
        public void SetSuccessCallBack(OnSuccess fnc){ onSuccess = fnc; } 
        public void SetErrorCallBack(OnError fnc)     { onError = fnc; }
        
        /*** Getter ***/
        public void GetonSuccess(string utf8string){
            // Converted with IxdalorDispatcher.UTF8ToUnicode before parsing, as in the get-entries
            // class; there is no try, so a malformed payload throws to the caller.
            string str = IxdalorDispatcher.UTF8ToUnicode(utf8string);
            IxdalorText mtext = JsonMapper.ToObject<IxdalorText>(str);
            onSuccess(mtext);
        }

        public void GetonError(string key){
			IxdalorError mbe;
			try{
				mbe = JsonMapper.ToObject<IxdalorError>(key);
                onError(mbe);
            }
            catch{
                mbe = new IxdalorError();
                mbe.code=500;
                mbe.description="Internal error.";
                onError(mbe);
            }
        }

    }
}

namespace TextdataUpdateEntriesCallBackLib {
    /// <summary>
    /// Success takes no payload here: GetonSuccess has no parameter, unlike most classes in this
    /// set, so the caller must invoke it without arguments.
    /// </summary>
    public class OnComplete {

        /*** Member ***/
        private OnSuccess onSuccess;
        private OnError   onError;

        /*** Constructor ***/
        public OnComplete() { }

        /*** Setter ***/
        public void SetSuccessCallBack(OnSuccess del) { onSuccess = del; }
        public void SetErrorCallBack(OnError del) { onError = del; }

        /*** Getter ***/
        public void GetonSuccess(){
            onSuccess();
        }

        public void GetonError(string key){
			IxdalorError mbe;
			try{
				mbe = JsonMapper.ToObject<IxdalorError>(key);
                onError(mbe);
            }
            catch{
                mbe = new IxdalorError();
                mbe.code=500;
                mbe.description="Internal error.";
                onError(mbe);
            }
        }
    }
}

namespace MarketCodeCallBackLib {
    /// <summary>
    /// Forwards an integer market code unchanged; it does no parsing and has no error path.
    /// </summary>
    public class OnComplete {

        /*** Member ***/
        private OnGetMarketCode onGetMarketCode;

        /*** Constructor ***/
        public OnComplete() { }

        /*** Setter ***/
        public void SetMarketCodeCallBack(OnGetMarketCode del) { onGetMarketCode = del; }

        /*** Getter ***/        
        public void GetMarketCode(int market_code){
            onGetMarketCode(market_code);
        }
    }
}

namespace RemoteNotificationSendCallBackLib {
    /// <summary>
    /// Decodes a send result into IxdalorRemoteNotificationResponse and reports decoding failures
    /// through the error delegate instead of throwing.
    /// </summary>
    public class OnComplete {

        /*** Member ***/
        private OnSuccess onSuccess;
        private OnError   onError;

        /*** Constructor ***/
        public OnComplete() { }

        /*** Setter ***/
        public void SetSuccessCallBack(OnSuccess del){ onSuccess = del; } 
        public void SetErrorCallBack(OnError del)     { onError = del; }

        /*** Getter ***/
        public void GetonSuccess( string utf8string ){
            IxdalorRemoteNotificationResponse res = new IxdalorRemoteNotificationResponse();
            // A parse failure becomes a code 500 error. The try also covers the onSuccess call, so
            // an exception raised inside the success handler also ends up as an onError call.
            try{
                res = JsonMapper.ToObject<IxdalorRemoteNotificationResponse>(utf8string);
                onSuccess(res);
            }
            catch{
                IxdalorError mbe = new IxdalorError();
                mbe.code=500;
                mbe.description="Internal error.";
                onError( mbe );
            }
        }

        public void GetonError(string key){
			IxdalorError mbe;
			try{
				mbe = JsonMapper.ToObject<IxdalorError>(key);
                onError(mbe);
            }
            catch{
                mbe = new IxdalorError();
                mbe.code=500;
                mbe.description="Internal error.";
                onError(mbe);
            }
        }
    }
}

namespace RemoteNotificationGetEnableCallBackLib {
    /// <summary>
    /// Reports a boolean flag that is read from plain text rather than from JSON.
    /// </summary>
    public class OnComplete {

        /*** Member ***/
        private OnSuccess onSuccess;
        private OnError   onError;

        /*** Constructor ***/
        public OnComplete() { }

        /*** Setter ***/
        public void SetSuccessCallBack(OnSuccess del){ onSuccess = del; } 
        public void SetErrorCallBack(OnError del)     { onError = del; }

        /*** Getter ***/
        public void GetonSuccess( string utf8string ){
            // Only the exact, case-sensitive string "true" yields true; "True", "1", an empty
            // string or null all yield false.
            bool b = utf8string == "true" ? true : false;
            onSuccess(b);
        }

        public void GetonError(string key){
			IxdalorError mbe;
			try{
				mbe = JsonMapper.ToObject<IxdalorError>(key);
                onError(mbe);
            }
            catch{
                mbe = new IxdalorError();
                mbe.code=500;
                mbe.description="Internal error.";
                onError(mbe);
            }
        }
    }
}

namespace RemoteNotificationSetEnableCallBackLib {
    /// <summary>
    /// Success carries no data, and the string argument is ignored.
    /// </summary>
    public class OnComplete {

        /*** Member ***/
        private OnSuccess onSuccess;
        private OnError   onError;

        /*** Constructor ***/
        public OnComplete() { }

        /*** Setter ***/
        public void SetSuccessCallBack(OnSuccess del){ onSuccess = del; } 
        public void SetErrorCallBack(OnError del)     { onError = del; }

        /*** Getter ***/
        public void GetonSuccess( string utf8string ){
            onSuccess();
        }

        public void GetonError(string key){
			IxdalorError mbe;
			try{
				mbe = JsonMapper.ToObject<IxdalorError>(key);
                onError(mbe);
            }
            catch{
                mbe = new IxdalorError();
                mbe.code=500;
                mbe.description="Internal error.";
                onError(mbe);
            }
        }
    }
}

namespace RemoteNotificationHandlerCallBackLib {
    /// <summary>
    /// Delivers a notification payload and has no error delegate, so every outcome goes to
    /// onSuccess.
    /// </summary>
    public class OnComplete {

        /*** Member ***/
        private OnSuccess onSuccess;

        /*** Constructor ***/
        public OnComplete() { }

        /*** Setter ***/
        public void SetSuccessCallBack(OnSuccess del){ onSuccess = del; } 

        /*** Getter ***/
        public void GetonSuccess( string utf8string ){
            IxdalorRemoteNotificationPayload res = new IxdalorRemoteNotificationPayload();
            // If JsonMapper throws, res still holds the newly constructed
            // IxdalorRemoteNotificationPayload, so the handler receives that default object
            // instead of an error. If the parse succeeds but the handler itself throws, the catch
            // calls it again with the parsed object.
            try{
                res = JsonMapper.ToObject<IxdalorRemoteNotificationPayload>(utf8string);
                onSuccess(res);
            }
            catch{
                onSuccess(res);
            }
        }
    }
}

namespace OnGetLeaderboardCallBackLib {
    /// <summary>
    /// Decodes one leaderboard into IxdalorLeaderboardResponse.
    /// </summary>
    public class OnComplete {

        /*** Member ***/
        private OnSuccess onSuccess;
        private OnError   onError;

        /*** Constructor ***/
        public OnComplete() { }

        /*** Setter ***/
        public void SetSuccessCallBack(OnSuccess del){ onSuccess = del; } 
        public void SetErrorCallBack(OnError del)     { onError = del; }

        /*** Getter ***/
        public void GetonSuccess( string utf8string ){
            IxdalorLeaderboardResponse res = new IxdalorLeaderboardResponse();
            try{
                // Same pattern as the send-notification class: a parse failure, or an exception
                // from the success handler, turns into a code 500 error.
                res = JsonMapper.ToObject<IxdalorLeaderboardResponse>(utf8string);
                onSuccess(res);
            }
            catch{
                IxdalorError mbe = new IxdalorError();
                mbe.code=500;
                mbe.description="Internal error.";
                onError(mbe);
            }
        }

        public void GetonError(string key){
			IxdalorError mbe;
			try{
				mbe = JsonMapper.ToObject<IxdalorError>(key);
                onError(mbe);
            }
            catch{
                mbe = new IxdalorError();
                mbe.code=500;
                mbe.description="Internal error.";
                onError(mbe);
            }
        }
    }
}

namespace OnGetLeaderboardsCallBackLib {
    /// <summary>
    /// Decodes a list of leaderboards by cutting the text at each "},{" boundary and parsing the
    /// pieces one at a time.
    /// </summary>
    public class OnComplete {

        /*** Member ***/
        private OnSuccess onSuccess;
        private OnError   onError;

        /*** Constructor ***/
        public OnComplete() { }

        /*** Setter ***/
        public void SetSuccessCallBack(OnSuccess del){ onSuccess = del; } 
        public void SetErrorCallBack(OnError del)     { onError = del; }

        /*** Getter ***/
        public void GetonSuccess( string utf8string ){
            string str = IxdalorDispatcher.UTF8ToUnicode(utf8string);
            int head,tail;
            // con marks the boundary between two adjacent objects. The split is purely textual, so
            // it relies on "},{" appearing only between top-level objects and never inside one.
            string con = "},{";
            List<IxdalorLeaderboardResponse> result = new List<IxdalorLeaderboardResponse>();
            // An empty string skips the loop, and onSuccess receives an empty list.
            if (str.Length > 0)
            {
              head = 0;
              while (true)
              {
                // Trace for "{a},{b},{c}": the first match is at tail 2, so the piece is
                // characters 0 to 2, "{a}", and head moves to 5, just past the "{" of the next
                // object. The next match is at tail 6. The piece starts at head-1 (4) and runs
                // tail+2-head = 3 characters, giving "{b}". With no further match, the remainder
                // from head-1 (8) gives "{c}".
                if (((tail = str.IndexOf(con, head)) != -1))
                {
                  string json;
                  IxdalorLeaderboardResponse ele;

                  // The first piece starts at index 0 and has no brace to reach back for, so it is
                  // taken directly up to and including the "}" at tail.
                  if (head == 0)
                  {
                    json = str.Substring(head, tail + 1 - head);
                    ele = JsonMapper.ToObject<IxdalorLeaderboardResponse>(json);
                  }
                  else
                  {
                    // head-1 steps back onto the "{" that the previous boundary match consumed;
                    // the length tail+2-head covers that brace through the "}" at tail.
                    json = str.Substring(head - 1, tail + 2 - head);
                    ele = JsonMapper.ToObject<IxdalorLeaderboardResponse>(json);
                  }
                  result.Add(ele);
                  // Skips the 3-character boundary, which leaves head just after its "{".
                  head = tail + con.Length;
                }
                else
                {
                  // No boundary is left, so this is the last object, or the only one.
                  string json;
                  IxdalorLeaderboardResponse ele;

                  if (head == 0)
                  {
                    // A single object with no boundary is parsed as the whole string.
                    json = str.Substring(head, str.Length);
                    ele = JsonMapper.ToObject<IxdalorLeaderboardResponse>(json);
                  }
                  else
                  {
                    json = str.Substring(head - 1);
                    ele = JsonMapper.ToObject<IxdalorLeaderboardResponse>(json);
                  }
                  result.Add(ele);
                  break;
                }
              }
            }

            // Reached only if every piece parsed; a JsonMapper exception on any piece leaves the
            // method without calling either delegate.
            onSuccess(result);
        }

        public void GetonError(string key){
			IxdalorError mbe;
			try{
				mbe = JsonMapper.ToObject<IxdalorError>(key);
                onError(mbe);
            }
            catch{
                mbe = new IxdalorError();
                mbe.code=500;
                mbe.description="Internal error.";
                onError(mbe);
            }
        }
    }
}

namespace OnGetAllLeaderboardsCallBackLib {
    /// <summary>
    /// Same "},{" splitting and parsing as the list-of-leaderboards class above, producing
    /// IxdalorLeaderboardResponse items.
    /// </summary>
    public class OnComplete {

        /*** Member ***/
        private OnSuccess onSuccess;
        private OnError   onError;

        /*** Constructor ***/
        public OnComplete() { }

        /*** Setter ***/
        public void SetSuccessCallBack(OnSuccess del){ onSuccess = del; } 
        public void SetErrorCallBack(OnError del)     { onError = del; }

        /*** Getter ***/
        public void GetonSuccess( string utf8string ){
            string str = IxdalorDispatcher.UTF8ToUnicode(utf8string);
            int head,tail;
            string con = "},{";
            List<IxdalorLeaderboardResponse> result = new List<IxdalorLeaderboardResponse>();
            if (str.Length > 0)
            {
              head = 0;
              while (true)
              {
                if (((tail = str.IndexOf(con, head)) != -1))
                {
                  string json;
                  IxdalorLeaderboardResponse ele;

                  if (head == 0)
                  {
                    json = str.Substring(head, tail + 1 - head);
                    ele = JsonMapper.ToObject<IxdalorLeaderboardResponse>(json);
                  }
                  else
                  {
                    // As in that class, head-1 recovers the opening brace consumed by the previous
                    // boundary match.
                    json = str.Substring(head - 1, tail + 2 - head);
                    ele = JsonMapper.ToObject<IxdalorLeaderboardResponse>(json);
                  }
                  result.Add(ele);
                  head = tail + con.Length;
                }
                else
                {
                  string json;
                  IxdalorLeaderboardResponse ele;

                  if (head == 0)
                  {
                    json = str.Substring(head, str.Length);
                    ele = JsonMapper.ToObject<IxdalorLeaderboardResponse>(json);
                  }
                  else
                  {
                    json = str.Substring(head - 1);
                    ele = JsonMapper.ToObject<IxdalorLeaderboardResponse>(json);
                  }
                  result.Add(ele);
                  break;
                }
              }
            }

            // No try: a malformed piece throws out of the method before this call.
            onSuccess(result);
        }

        public void GetonError(string key){
			IxdalorError mbe;
			try{
				mbe = JsonMapper.ToObject<IxdalorError>(key);
                onError(mbe);
            }
            catch{
                mbe = new IxdalorError();
                mbe.code=500;
                mbe.description="Internal error.";
                onError(mbe);
            }
        }
    }
}

namespace LeaderboardGetTopScoresListCallBackLib {
    /// <summary>
    /// Splits a top-scores payload the same way, but parses each piece as
    /// IxdalorLeaderboardTopScore.
    /// </summary>
    public class OnComplete {

        /*** Member ***/
        private OnSuccess onSuccess;
        private OnError   onError;

        /*** Constructor ***/
        public OnComplete() { }

        /*** Setter ***/
        public void SetSuccessCallBack(OnSuccess del){ onSuccess = del; } 
        public void SetErrorCallBack(OnError del)     { onError = del; }

        /*** Getter ***/
        public void GetonSuccess( string utf8string ){
            string str = IxdalorDispatcher.UTF8ToUnicode(utf8string);

            int head,tail;
            string con = "},{";
            List<IxdalorLeaderboardTopScore> result = new List<IxdalorLeaderboardTopScore>();
            // Empty text gives an empty list, and a single object without any "},{" is parsed
            // whole.
            if (str.Length > 0)
            {
              head = 0;
              while (true)
              {
                if ((tail = str.IndexOf(con, head)) != -1)
                {
                  string json;
                  IxdalorLeaderboardTopScore ele;

                  if (head == 0)
                  {
                    json = str.Substring(head, tail + 1 - head);
                    ele = JsonMapper.ToObject<IxdalorLeaderboardTopScore>(json);
                  }
                  else
                  {
                    json = str.Substring(head - 1, tail + 2 - head);
                    ele = JsonMapper.ToObject<IxdalorLeaderboardTopScore>(json);
                  }
                  result.Add(ele);
                  head = tail + con.Length;
                }
                else
                {
                  string json;
                  IxdalorLeaderboardTopScore ele;

                  if (head == 0)
                  {
                    json = str.Substring(head, str.Length);
                    ele = JsonMapper.ToObject<IxdalorLeaderboardTopScore>(json);
                  }
                  else
                  {
                    json = str.Substring(head - 1);
                    ele = JsonMapper.ToObject<IxdalorLeaderboardTopScore>(json);
                  }
                  result.Add(ele);
                  break;
                }
              }
            }

            onSuccess(result);
        }

        public void GetonError(string key){
			IxdalorError mbe;
			try{
				mbe = JsonMapper.ToObject<IxdalorError>(key);
                onError(mbe);
            }
            catch{
                mbe = new IxdalorError();
                mbe.code=500;
                mbe.description="Internal error.";
                onError(mbe);
            }
        }
    }
}

namespace LeaderboardGetFriendsScoresListCallBackLib {
    /// <summary>
    /// Friends' scores use the same textual split into IxdalorLeaderboardTopScore items as the
    /// top-scores class.
    /// </summary>
    public class OnComplete {

        /*** Member ***/
        private OnSuccess onSuccess;
        private OnError   onError;

        /*** Constructor ***/
        public OnComplete() { }

        /*** Setter ***/
        public void SetSuccessCallBack(OnSuccess del){ onSuccess = del; } 
        public void SetErrorCallBack(OnError del)     { onError = del; }

        /*** Getter ***/
        public void GetonSuccess( string utf8string ){
            string str = IxdalorDispatcher.UTF8ToUnicode(utf8string);
            int head,tail;
            string con = "},{";
            List<IxdalorLeaderboardTopScore> result = new List<IxdalorLeaderboardTopScore>();
            if (str.Length > 0)
            {
              head = 0;
              while (true)
              {
                if ((tail = str.IndexOf(con, head)) != -1)
                {
                  string json;
                  IxdalorLeaderboardTopScore ele;

                  if (head == 0)
                  {
                    json = str.Substring(head, tail + 1 - head);
                    ele = JsonMapper.ToObject<IxdalorLeaderboardTopScore>(json);
                  }
                  else
                  {
                    json = str.Substring(head - 1, tail + 2 - head);
                    ele = JsonMapper.ToObject<IxdalorLeaderboardTopScore>(json);
                  }
                  result.Add(ele);
                  head = tail + con.Length;
                }
                else
                {
                  string json;
                  IxdalorLeaderboardTopScore ele;

                  if (head == 0)
                  {
                    json = str.Substring(head, str.Length);
                    ele = JsonMapper.ToObject<IxdalorLeaderboardTopScore>(json);
                  }
                  else
                  {
                    // The last piece starts from the brace consumed by the previous match.
                    json = str.Substring(head - 1);
                    ele = JsonMapper.ToObject<IxdalorLeaderboardTopScore>(json);
                  }
                  result.Add(ele);
                  break;
                }
              }
            }

            onSuccess(result);
        }

        public void GetonError(string key){
			IxdalorError mbe;
			try{
				mbe = JsonMapper.ToObject<IxdalorError>(key);
                onError(mbe);
            }
            catch{
                mbe = new IxdalorError();
                mbe.code=500;
                mbe.description="Internal error.";
                onError(mbe);
            }
        }
    }
}

namespace LeaderboardGetScoreCallBackLib {
    /// <summary>
    /// Decodes a single score into IxdalorLeaderboardTopScore; parse failures become a code 500
    /// error.
    /// </summary>
    public class OnComplete {

        /*** Member ***/
        private OnSuccess onSuccess;
        private OnError   onError;

        /*** Constructor ***/
        public OnComplete() { }

        /*** Setter ***/
        public void SetSuccessCallBack(OnSuccess del){ onSuccess = del; } 
        public void SetErrorCallBack(OnError del)     { onError = del; }

        /*** Getter ***/
        public void GetonSuccess( string utf8string ){
            IxdalorLeaderboardTopScore res = new IxdalorLeaderboardTopScore();
            // The try covers both the parsing and the success handler.
            try{
                res = JsonMapper.ToObject<IxdalorLeaderboardTopScore>(utf8string);
                onSuccess(res);
            }
            catch{
                IxdalorError mbe = new IxdalorError();
                mbe.code=500;
                mbe.description="Internal error.";
                onError(mbe);
            }
        }

        public void GetonError(string key){
			IxdalorError mbe;
			try{
				mbe = JsonMapper.ToObject<IxdalorError>(key);
                onError(mbe);
            }
            catch{
                mbe = new IxdalorError();
                mbe.code=500;
                mbe.description="Internal error.";
                onError(mbe);
            }
        }
    }
}

namespace LeaderboardUpdateCurrentUserScoreCallBackLib {
    /// <summary>
    /// Same decoding as the get-score class, applied to the score returned after an update.
    /// </summary>
    public class OnComplete {

        /*** Member ***/
        private OnSuccess onSuccess;
        private OnError   onError;

        /*** Constructor ***/
        public OnComplete() { }

        /*** Setter ***/
        public void SetSuccessCallBack(OnSuccess del){ onSuccess = del; } 
        public void SetErrorCallBack(OnError del)     { onError = del; }

        /*** Getter ***/
        public void GetonSuccess(string utf8string){
            IxdalorLeaderboardTopScore res = new IxdalorLeaderboardTopScore();
            try{
                res = JsonMapper.ToObject<IxdalorLeaderboardTopScore>(utf8string);
                onSuccess(res);
            }
            catch{
                IxdalorError mbe = new IxdalorError();
                mbe.code=500;
                mbe.description="Internal error.";
                onError(mbe);
            }
        }

        public void GetonError(string key){
			IxdalorError mbe;
			try{
				mbe = JsonMapper.ToObject<IxdalorError>(key);
                onError(mbe);
            }
            catch{
                mbe = new IxdalorError();
                mbe.code=500;
                mbe.description="Internal error.";
                onError(mbe);
            }
        }
    }
}

namespace LeaderboardDeleteCurrentUserScoreCallBackLib {
    /// <summary>
    /// Deletion success carries no data, and the payload string is ignored.
    /// </summary>
    public class OnComplete {

        /*** Member ***/
        private OnSuccess onSuccess;
        private OnError   onError;

        /*** Constructor ***/
        public OnComplete() { }

        /*** Setter ***/
        public void SetSuccessCallBack(OnSuccess del) { onSuccess = del; }
        public void SetErrorCallBack  (OnError   del) { onError = del; }

        /*** Getter ***/
        public void GetonSuccess(string utf8string){
            onSuccess();
        }

        public void GetonError(string key){
			IxdalorError mbe;
			try{
				mbe = JsonMapper.ToObject<IxdalorError>(key);
                onError(mbe);
            }
            catch{
                mbe = new IxdalorError();
                mbe.code=500;
                mbe.description="Internal error.";
                onError(mbe);
            }
        }
    }
}

namespace GetLocationCallBackLib {
    /// <summary>
    /// Turns a comma-separated location string into a list of strings.
    /// </summary>
    public class OnComplete {

        /*** Member ***/
        private OnSuccess onSuccess;
        private OnError   onError;

        /*** Constructor ***/
        public OnComplete() { }

        /*** Setter ***/
        public void SetSuccessCallBack(OnSuccess fnc){ onSuccess = fnc; }
        public void SetErrorCallBack(OnError fnc)     { onError = fnc; }

        /*** Getter ***/
        public void GetonSuccess( string utf8string ){
            string str = IxdalorDispatcher.UTF8ToUnicode(utf8string);
            List<string> result = new List<string>();
            // Strings shorter than 3 characters give an empty list. Otherwise Split keeps every
            // field, including empty ones and surrounding spaces. For example, "1.5,2.5" yields
            // "1.5" and "2.5", while "ab" yields an empty list.
            if( str.Length >= 3 ){
                string[] settings = str.Split(new char[] { ',' });
                foreach(string val in settings)
                    result.Add(val);
            }
            onSuccess(result);
        }

        /// <summary>
        /// Unlike the error classes above that use try/catch, this one has no fallback: an error
        /// payload that JsonMapper cannot read throws to the caller, and onError is not called.
        /// </summary>
        public void GetonError( string key ){
            IxdalorError mbe = JsonMapper.ToObject<IxdalorError>(key);
            onError(mbe);
        }
    }
}

namespace UpdateLBSCallBackLib {
    /// <summary>
    /// Same comma splitting as the location class, applied to the update result.
    /// </summary>
    public class OnComplete {

        /*** Member ***/
        private OnSuccess onSuccess;
        private OnError   onError;

        /*** Constructor ***/
        public OnComplete() { }

        /*** Setter ***/
        public void SetSuccessCallBack(OnSuccess fnc){ onSuccess = fnc; }
        public void SetErrorCallBack(OnError fnc)     { onError = fnc; }

        /*** Getter ***/
        public void GetonSuccess( string utf8string ){
            string str = IxdalorDispatcher.UTF8ToUnicode(utf8string);
            List<string> result = new List<string>();
            if( str.Length >= 3 ){
                string[] settings = str.Split(new char[] { ',' });
                foreach(string val in settings)
                    result.Add(val);
            }
            onSuccess(result);
        }

        public void GetonError( string key ){
            IxdalorError mbe = JsonMapper.ToObject<IxdalorError>(key);
            onError(mbe);
        }
    }
}

namespace GetNearbyUsersCallBackLib {
    /// <summary>
    /// Decodes a nearby-users reply made of tagged sections, "{Users::", "{start::", "{count::" and
    /// "{total::", into a user list plus three numbers held in an IxdalorResult.
    /// </summary>
    public class OnComplete {

        /*** Member ***/
        private OnSuccess onSuccess;
        private OnError   onError;

        /*** Constructor ***/
        public OnComplete() { }

        /*** Setter ***/
        public void SetSuccessCallBack(OnSuccess del) { onSuccess = del; }
        public void SetErrorCallBack(OnError del) { onError = del; }

        /*** Getter ***/

        public void GetonSuccess(string utf8string){
            string str = IxdalorDispatcher.UTF8ToUnicode(utf8string);
            // Each tag is 8 characters long, which is why 8 is added below to reach the text that
            // follows a tag.
            int head = str.IndexOf("{Users::");
            int next = str.IndexOf("{start::");

            // The users slice runs from just after "{Users::" to two characters before "{start::".
            // Example: in "{Users::{u1},{u2}},{start::0},{count::2},{total::5}", head is 0 and
            // next is 19, so the slice is 19-2-8 = 9 characters from index 8, "{u1},{u2}",
            // dropping the "}," that closes the Users section.
            string users = str.Substring(head + 8, next - 2 - (head + 8) );

            List<IxdalorCNLBSUser> lbsuser = new List<IxdalorCNLBSUser>();

            int h,t;
            string seb = "},{";
            IxdalorCNLBSUser tmpuser;
            string tmp;

            // With "{Users::" at index 0, next >= 12 means the slice holds at least 2 characters.
            // A reply like "{Users::},{start::..." has next 10 and an empty slice, so the list
            // stays empty.
            if(next >= 12){
                h = 0;
                // Splits on "},{" like the leaderboard classes, but resumes at t + 2, the "{" of
                // the next user, so each piece starts on its own brace and needs no step back. In
                // the example, t is 3, the first piece is "{u1}", h becomes 5 and the tail piece
                // is "{u2}".
                while((t = users.IndexOf(seb, h)) != -1){
                    // Every piece goes through userUtilityForUserAge before JsonMapper sees it.
                    tmp = userUtilityForUserAge(users.Substring(h,t+1 - h));
                    tmpuser = JsonMapper.ToObject<IxdalorCNLBSUser>(tmp);
                    lbsuser.Add(tmpuser);
                    h = t + seb.Length - 1;
                }
                // The remainder after the last boundary is always parsed, so a slice that passes
                // the check yields at least one user.
                tmp = userUtilityForUserAge(users.Substring(h));
                tmpuser = JsonMapper.ToObject<IxdalorCNLBSUser>(tmp);
                lbsuser.Add(tmpuser);

            }

            IxdalorResult result = new IxdalorResult();

            // Moves next from the "{start::" tag to the first character of its value.
            next = next + 8 ;

            // Scans to the closing "}" and parses the characters in between: "{start::20}" yields
            // 20, and an immediate "}" yields 0. int.Parse throws on anything that is not an
            // integer, and if no "}" follows, setStart is not called.
            for(int i = next; i < str.Length; i++){
                if(str[i] == '}'){
                    if(i == next)
                        result.setStart( 0 );
                    else
                        result.setStart( int.Parse(str.Substring(next, i - next)) );

                    break;
                }
            }

            // count and total are found by their own search, independent of where start sits.
            next = str.IndexOf( "{count::" );
            next = next + 8;

            for(int i = next; i < str.Length; i++){
                if(str[i] == '}'){
                    if(i == next)
                        result.setCount( 0 );
                    else
                        result.setCount( int.Parse(str.Substring(next, i - next)) );
                    break;
                }
            }

            // Same scan for total; as with count, a missing "}" leaves setTotal uncalled.
            next = str.IndexOf( "{total::" );
            next = next + 8;

            for(int i = next; i < str.Length; i++){
                if(str[i] == '}'){
                    if(i == next)
                        result.setTotal( 0 );
                    else
                        result.setTotal( int.Parse(str.Substring(next, i - next)) );
                    break;
                }
            }

            // The delegate receives both the user list and the three numbers.
            onSuccess(lbsuser, result);
        }

        /// <summary>
        /// No fallback here: a malformed error payload throws from JsonMapper.
        /// </summary>
        public void GetonError(string key){
            IxdalorError mbe = JsonMapper.ToObject<IxdalorError>(key);
            onError(mbe);
        }

        /// <summary>
        /// Rewrites the first "age" value from a quoted string to a bare token, so JsonMapper reads
        /// it as a number. It expects the closing quote at a+3 and the colon at a+4. Trace for
        /// {"age":"25"}: a is 2, key[6] is ':', a becomes 7, and the opening quote there is
        /// removed. The scan then stops at '}' with a quote just before it, which is also removed,
        /// giving {"age":25}.
        /// </summary>
        private string userUtilityForUserAge(string key){
            int a = key.IndexOf("age");
            if(a < 0)
                return key;

            // If the character four places after the start of "age" is not ':', the key is
            // returned unchanged.
            if(key[a+4] == ':'){
                a += 5;
                if(key[a] == '\"')
                    key = key.Remove(a , 1);
                // Stops at the first ',' or '}' after the value; an unquoted value is left as it
                // is because no quote precedes the stop.
                for(;a < key.Length ;a++){
                    if(key[a] == ',' || key[a] == '}' ){
                        if(key[a - 1] == '\"')
                            key = key.Remove(a-1,1);
                        break;
                    }
                }
            }
            
            return key;
        }
    }
}

namespace GetNearbyFriendsCallBackLib{
	/// <summary>
	/// Same tagged-section parsing as the nearby-users class, applied to the nearby-friends reply.
	/// </summary>
	public class OnComplete {
		
		/*** Member ***/
		private OnSuccess onSuccess;
		private OnError   onError;
		
		/*** Constructor ***/
		public OnComplete() { }
		
		/*** Setter ***/
		public void SetSuccessCallBack(OnSuccess del) { onSuccess = del; }
		public void SetErrorCallBack(OnError del) { onError = del; }
		
		/*** Getter ***/
		
		public void GetonSuccess(string utf8string){
			string str = IxdalorDispatcher.UTF8ToUnicode(utf8string);
			int head = str.IndexOf("{Users::");
			int next = str.IndexOf("{start::");

			// Takes the slice between "{Users::" and two characters before "{start::", as in the
			// users class.
			string users = str.Substring(head + 8, next - 2 - (head + 8) );

			List<IxdalorCNLBSUser> lbsuser = new List<IxdalorCNLBSUser>();

			int h,t;
			string seb = "},{";
			IxdalorCNLBSUser tmpuser;
			string tmp;

			if(next >= 12){
				h = 0;
				// Each boundary match resumes at the next user's own "{", at t + 2.
				while((t = users.IndexOf(seb, h)) != -1){
	                tmp = userUtilityForUserAge(users.Substring(h,t+1 - h));
					tmpuser = JsonMapper.ToObject<IxdalorCNLBSUser>(tmp);
					lbsuser.Add(tmpuser);
					h = t + seb.Length - 1;
				}
                tmp = userUtilityForUserAge(users.Substring(h));
				tmpuser = JsonMapper.ToObject<IxdalorCNLBSUser>(tmp);
				lbsuser.Add(tmpuser);
			
			}

			IxdalorResult result = new IxdalorResult();

			next = next + 8 ;

			// start, count and total are read the same way: the digits up to the next "}", with an
			// empty value meaning 0.
			for(int i = next; i < str.Length; i++){
				if(str[i] == '}'){
					if(i == next)
						result.setStart( 0 );
					else
						result.setStart( int.Parse(str.Substring(next, i - next)) );

					break;
				}
			}

			next = str.IndexOf( "{count::" );
			next = next + 8;

			for(int i = next; i < str.Length; i++){
				if(str[i] == '}'){
					if(i == next)
						result.setCount( 0 );
					else
						result.setCount( int.Parse(str.Substring(next, i - next)) );
					break;
				}
			}

			next = str.IndexOf( "{total::" );
			next = next + 8;

			for(int i = next; i < str.Length; i++){
				if(str[i] == '}'){
					if(i == next)
						result.setTotal( 0 );
					else
						result.setTotal( int.Parse(str.Substring(next, i - next)) );
					break;
				}
			}

			onSuccess(lbsuser, result);
		}
		
		public void GetonError(string key){
			IxdalorError mbe = JsonMapper.ToObject<IxdalorError>(key);
			onError(mbe);
		}

        /// <summary>
        /// Same age rewriting as the copy in the nearby-users class; the two copies are
        /// independent, so a change to one does not affect the other.
        /// </summary>
        private string userUtilityForUserAge(string key){
            int a = key.IndexOf("age");
            if(a < 0)
                return key;

            if(key[a+4] == ':'){
                a += 5;
                if(key[a] == '\"')
                    key = key.Remove(a , 1);
                for(;a < key.Length ;a++){
                    if(key[a] == ',' || key[a] == '}' ){
                        if(key[a - 1] == '\"')
                            key = key.Remove(a-1,1);
                        break;
                    }
                }
            }
            
            return key;
        }
	}
}

namespace OpenActivityFeedsWithoutUICallBackLib {
    /// <summary>
    /// Success carries no data and ignores its string, and errors are decoded without a fallback.
    /// </summary>
    public class OnComplete {

        /*** Member ***/
        private OnSuccess onSuccess;
        private OnError   onError;

        /*** Constructor ***/
        public OnComplete() { }

        /*** Setter ***/
        public void SetSuccessCallBack(OnSuccess fnc){ onSuccess = fnc; }
        public void SetErrorCallBack(OnError fnc)     { onError = fnc; }

        /*** Getter ***/
        public void GetonSuccess( string key ){
          onSuccess();
        }

        public void GetonError( string key ){
            IxdalorError mbe = JsonMapper.ToObject<IxdalorError>(key);
            onError(mbe);
        }
    }
}

namespace AddDashBoardCallBackLib {
    /// <summary>
    /// Reports dismissal through onDis, a delegate with no parameters; the string argument is
    /// ignored.
    /// </summary>
    public class OnComplete {

        /*** Member ***/
        private OnDis  onDis;
        private OnError onError;

        /*** Constructor ***/
        public OnComplete() { }

        /*** Setter ***/
        public void SetDismissCallBack(OnDis fnc){ onDis = fnc; }
        public void SetErrorCallBack(OnError fnc)     { onError = fnc; }

        /*** Getter ***/
        public void GetonDismiss( string key ){
          onDis();
        }

        /// <summary>
        /// No try: an unreadable error payload throws instead of reaching onError.
        /// </summary>
        public void GetonError( string key ){
            IxdalorError mbe = JsonMapper.ToObject<IxdalorError>(key);
            onError(mbe);
        }
    }
}

namespace OnGetIxdalorVendorIdokCallBackLib {
	/// <summary>
	/// Passes the success string through unchanged; nothing is parsed on success.
	/// </summary>
	public class OnComplete {
		
		/*** Member ***/
		private OnSuccess onSuccess;
		private OnError   onError;
		
		/*** Constructor ***/
		public OnComplete() { }
		
		/*** Setter ***/
		public void SetSuccessCallBack(OnSuccess del) { onSuccess = del; }
		public void SetErrorCallBack(OnError del) { onError = del; }
		
		/*** Getter ***/
		public void GetonSuccess(string utf8string){
            IxdalorError mbe;
            try{
                // The catch is reached only through an exception from the onSuccess call, which is
                // then reported to onError as code 500.
                string str = utf8string;
                onSuccess(str);
            }catch{
                mbe = new IxdalorError();
                mbe.code=500;
                mbe.description="Internal error.";
                onError(mbe);
            }
		}
		
		/// <summary>
		/// Same decode-with-fallback handling as the other error handlers.
		/// </summary>
		public void GetonError(string key){
			IxdalorError mbe;
			try{
				mbe = JsonMapper.ToObject<IxdalorError>(key);
				onError(mbe);
			}catch{
				mbe = new IxdalorError();
				mbe.code=500;
				mbe.description="Internal error.";
				onError(mbe);
			}
		}
	}
}
