/*
 * Calls Client directly against the server process that Play starts, to check an account's answers
 * and the handshake's retry and failure. Call hands the request a receiver that stores the answer,
 * then steps frames in real time until it arrives, failing after 15 seconds.
 */
using System.Collections;
using UnityEngine;
using Xunit;

public class ServerTests
{
	static IDictionary Call(Play play, System.Action<Client.Receiver> send)
	{
		IDictionary answer = null;
		send(r => answer = r);
		play.Until(() => answer != null);
		return answer;
	}

	[Fact]
	public void HandshakeThenAnAccountsLife()
	{
		using (var play = new Play())
		{
			var client = Client.Instance;
			play.Until(() => client.IsReady() == ServerState.Success);
			var created = Call(play, r => client.CreateAccount("はなこ", r));
			Assert.Equal(("OK", "はなこ"), ((string)created["status"], (string)created["user_name"]));
			// The new account's id and hash are stored in GameData.userid and PlayerPrefs before
			// the calls made for this account.
			Play.Data.userid = int.Parse((string)created["user_id"]);
			PlayerPrefs.SetString("user_id", (string)created["user_id"]);
			PlayerPrefs.SetString("login_hash", (string)created["login_hash"]);
			Assert.Equal("5", Call(play, r => client.setRealmoneyUpdate(5, r))["real_money"]);
			Assert.Equal("5", Call(play, r => client.GetUserInfo(r))["real_money"]);
			var presents = Call(play, r => client.getPresent(r));
			// The first request returns two presents and the second one NG; accepting them raises
			// real money from 5 to 8.
			Assert.Equal(2, ((IList)presents["pre_list"]).Count);
			Assert.Equal("NG", Call(play, r => client.getPresent(r))["status"]);
			Assert.Equal("8", Call(play, r => client.GetUserInfo(r))["real_money"]);
			// Taking 10 from 8 is refused.
			Assert.Equal("NG", Call(play, r => client.setRealmoneyUpdate(-10, r))["status"]);
			Assert.Equal("OK", Call(play, r => client.getInformation(r))["status"]);
			Assert.Equal("NG", Call(play, r => client.getInformation(r))["status"]);
			Assert.Equal("NG", Call(play, r => client.CreateApplePurchaseData("item_yurutama_1", "receipt", r))["status"]);
		}
	}

	[Fact]
	public void TheHandshakeIsRetriedAndEndsInErrorOnlyWithoutTheServer()
	{
		// The server is stopped first and the Play waits for no handshake, so the game's first try
		// finds nothing.
		Play.StopServer();
		using (var play = new Play(withServer: false))
		{
			// The first try finds no server; a retry finds it started.
			System.Threading.Thread.Sleep(500);
			// After half a second a frame runs the failed try; the server then starts and a retry
			// succeeds.
			play.Step();
			Play.StartServer();
			play.Until(() => Client.Instance.IsReady() == ServerState.Success);
			Play.StopServer();
			play.Restart();
			// Without the server the retries end in Error; this wait allows up to 30 seconds, and
			// five more seconds of frames follow before Dispose checks for logged errors.
			play.Until(() => Client.Instance.IsReady() == ServerState.Error, 30);
			play.Wait(5);
		}
	}
}
