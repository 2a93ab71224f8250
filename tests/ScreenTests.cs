/*
 * Plays each screen by taps through Play, mostly from a fresh account made by NewPlayer, which the
 * tests show holds 500 game money, 3 real money and 10 energy. Open taps a footer button and
 * closes any first-time tip, Credit adds real money on the server and waits until the game reads
 * it back, SetStore swaps the store singleton, and Shadowed lets a test call ApplyShadow on a
 * vertex list. Tests that spend or gain restart the game afterwards to show the change was saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The special attacks, souvenirs, shop and options screens, played through the host's scene.
public class ScreenTests
{
	// The store plug-in's verdict made paid, as only a test may.
	class PaidStore : AndroidInAppPurchaseManager { protected override bool Paid(string sku) { return true; } }

	/// <summary>
	/// Writes the private static _instance of SA_Singleton&lt;AndroidInAppPurchaseManager&gt; by
	/// reflection, so the game's next lookup finds the given store; the store test passes null in
	/// its finally block so its store is not left for later tests.
	/// </summary>
	static void SetStore(AndroidInAppPurchaseManager store)
	{
		typeof(SA_Singleton<AndroidInAppPurchaseManager>).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, store);
	}

	/// <summary>
	/// Gives the test a public Apply that forwards its arguments unchanged to ApplyShadow.
	/// </summary>
	class Shadowed : ModifiedShadow
	{
		public void Apply(List<UIVertex> v, Color32 c, int start, int end, float x, float y) { ApplyShadow(v, c, start, end, x, y); }
	}

	/// <summary>
	/// The returned Play is not disposed here; each caller owns it in a using block.
	/// </summary>
	static Play NewPlayer()
	{
		var play = new Play();
		play.NewPlayer();
		return play;
	}

	// Opens a footer screen and closes its first-time tip.
	static string Open(Play play, string footer)
	{
		play.Tap("MenuPanel/footer/" + footer);
		// Returns the tip's text, or null when no message panel is shown after the tap.
		return play.Shown("msgPanel") ? play.Message() : null;
	}

	// Real money added through the server, then read back as the game does.
	static void Credit(Play play, int count)
	{
		// The target is computed before the request, since the server's answer arrives later; the
		// callback makes the game reload the user's status, and Until waits for the new sum, for
		// example 3 plus 2 making 5 in the gacha test.
		int expected = Play.Data.calculateRealMoney() + count;
		Client.Instance.setRealmoneyUpdate(count, r => MainManager.Instance.resetUserStatus(), "test");
		play.Until(() => Play.Data.calculateRealMoney() == expected);
	}

	/// <summary>
	/// Reads the header label, so the check is on what the screen shows rather than on GameData.
	/// </summary>
	static int Money(Play play) { return int.Parse(play.Text("MenuPanel/userinfo/gameMoney")); }

	static void SendCode(Play play, string code)
	{
		play.Type("OptionPanel/content/serial/code", code);
		play.Tap("OptionPanel/content/serial/send");
	}

	[Fact]
	public void SpecialAttackIsLevelledWithGameMoneyAndSaved()
	{
		using (var play = NewPlayer())
		{
			// Attack 1 costs 100 of the 500 game money, leaving 400, and the next level is priced
			// at 300.
			Assert.Contains("おひねり", Open(play, "hissatsu"));
			// Left then right lands back on ケン, the actor whose attack 1 is levelled below.
			play.Tap("PlayerInfoPanel/L");
			play.Tap("PlayerInfoPanel/R");
			Assert.Equal("ケン", play.Text("PlayerInfoPanel/ActorTitle_text"));
			Assert.Equal("100", play.Text("PlayerInfoPanel/AttackInfo/pay"));
			play.Tap("PlayerInfoPanel/enter");
			play.Message("yes");
			Assert.Equal(400, Money(play));
			Assert.Equal("Lv.2", play.Text("PlayerInfoPanel/ListBox/Contents/SpecialAttackNode(Clone)/skill_level"));
			Assert.Equal("300", play.Text("PlayerInfoPanel/AttackInfo/pay"));
			// After the restart the money and level come only from the save file.
			play.Restart();
			Assert.Equal(400, Play.Data.updateReturnGameMoney());
			Assert.Equal(2, Play.Data.player[1].sp[1].level);
		}
	}

	[Fact]
	public void SouvenirListOfAnArea()
	{
		using (var play = NewPlayer())
		{
			Play.Data.updateGetItem(1);
			Assert.Contains("おみやげ", Open(play, "omiyage"));
			// Left from the first area shows 関東, and right from there returns to 北海道・東北; 関東 has no
			// second reward slot.
			play.Tap("ItemInfoPanel/L");
			Assert.Equal("関東", play.Text("ItemInfoPanel/area_name"));
			Assert.False(play.Shown("ItemInfoPanel/reward/reward_obj_2"));
			play.Tap("ItemInfoPanel/R");
			Assert.Equal("北海道・東北", play.Text("ItemInfoPanel/area_name"));
			var owned = play.Find("ItemInfoPanel/items_area/item_1").GetComponent<Image>();
			// The owned item is drawn white with its name hidden, an unowned one black with its
			// name shown, and item_8 is unused in this area.
			Assert.Equal(Color.white, owned.color);
			Assert.False(play.Shown("ItemInfoPanel/items_area/item_1/name"));
			Assert.Equal(Color.black, play.Find("ItemInfoPanel/items_area/item_2").GetComponent<Image>().color);
			Assert.Equal("青森県", play.Text("ItemInfoPanel/items_area/item_2/name"));
			Assert.False(play.Shown("ItemInfoPanel/items_area/item_8"));
			Assert.Equal("sp_11", play.Find("ItemInfoPanel/reward/reward_obj_1/image").GetComponent<Image>().sprite.name);
			Assert.DoesNotContain("コンプリート", play.Text("ItemInfoPanel/reward/area_name"));
			// The cards are set in the data directly, so moving right and back left redraws the
			// area with them, showing the second reward and the complete title.
			Play.Data.updateGetSpecialCard(1);
			Play.Data.updateGetSpecialCard(2);
			play.Tap("ItemInfoPanel/R");
			play.Tap("ItemInfoPanel/L");
			Assert.Equal("sp_2", play.Find("ItemInfoPanel/reward/reward_obj_2/image").GetComponent<Image>().sprite.name);
			Assert.Equal("祝・コンプリート！", play.Text("ItemInfoPanel/reward/area_name"));
		}
	}

	[Fact]
	public void GachaIsWonAndSaved()
	{
		using (var play = NewPlayer())
		{
			// 3 plus 2 gives the 5 the gacha costs, as the "5→0" message shows.
			Credit(play, 2);
			Assert.Contains("ガチャ", Open(play, "shop"));
			play.Tap("ShopPanel/content_list/gacha");
			Assert.Contains("5→0", play.Message("yes"));
			play.Until(() => play.Shown("Camera2DGacya(Clone)"));
			// The result box stays hidden until the tap, the music stops during the draw, and it
			// starts again after ok.
			Assert.False(play.Shown("Camera2DGacya(Clone)/pop_box"));
			play.Tap("Camera2DGacya(Clone)");
			Assert.False(SoundManager.Instance.musicSource.isPlaying);
			play.Wait(1);
			string won = play.Text("Camera2DGacya(Clone)/pop_box/txt");
			play.Tap("Camera2DGacya(Clone)/pop_box/ok");
			Assert.False(play.Shown("Camera2DGacya(Clone)"));
			Assert.True(SoundManager.Instance.musicSource.isPlaying);
			// The deduction reaches the server later, so the test waits for it before restarting.
			play.Until(() => Play.Data.calculateRealMoney() == 0);
			play.Restart();
			// The three starter attacks at level 1 sum to 3, and the win adds one level.
			var got = Play.Data.playerHissatsuAll.Values.Where(s => s.IsUse).ToList();
			// A new special attack at level 1, or a level more on an owned one.
			Assert.Equal(4, got.Sum(s => s.level));
			// The won text begins with the actor's name, a space and the attack's name.
			Assert.Contains(got, s => won.StartsWith(Play.Data.player[s.actor].name + " " + s.name));
		}
	}

	[Fact]
	public void EnergyIsRecoveredForOneRealMoneyThroughTheServer()
	{
		using (var play = NewPlayer())
		{
			// 10 minus 4 gives the "6/10" header, and one real money takes 3 to 2.
			Play.Data.updateEnergy(-4);
			Open(play, "shop");
			Assert.Equal("6/10", play.Text("MenuPanel/userinfo/header_bar_tairyoku/value"));
			play.Tap("ShopPanel/content_list/recovery");
			Assert.Contains("3→2", play.Message("yes"));
			// Energy and money are awaited first; the header label updates later, so it has its
			// own wait.
			play.Until(() => Play.Data.playerEnergy == 10 && Play.Data.calculateRealMoney() == 2);
			play.Until(() => play.Text("MenuPanel/userinfo/header_bar_tairyoku/value") == "10/10");
			play.Restart();
			Assert.Equal(10, Play.Data.playerEnergy);
		}
	}

	[Fact]
	public void StorePurchaseIsAnsweredUnpaidAndNothingIsGranted()
	{
		var log = new StringWriter();
		// The plain store does not answer paid, so tapping a pack leaves real money at 3.
		SetStore(new AndroidInAppPurchaseManager());
		using (var play = NewPlayer())
		{
			var stderr = Console.Error;
			try
			{
				Open(play, "shop");
				play.Step(3);
				play.Tap("ShopPanel/content_list/yurutama");
				Assert.True(play.Shown("MainManager/loading"));
				Assert.Equal("¥360", play.Text("ShopPanel/yurutama_list/item_yurutama_2/egg_button/egg_text_bill"));
				play.Tap("ShopPanel/yurutama_list/item_yurutama_2");
				play.Wait(1);
				Assert.Equal(3, Play.Data.calculateRealMoney());

				// Paid only here: the receipt goes to the server, which can't verify it and refuses.
				SetStore(new PaidStore());
				// Error lines now go to this test's own log, so the store's log line can be
				// awaited; the finally block restores stderr.
				Console.SetError(log);
				Open(play, "shop");
				play.Step(3);
				play.Tap("ShopPanel/content_list/yurutama");
				play.Tap("ShopPanel/yurutama_list/item_yurutama_1");
				play.Until(() => log.ToString().Contains("CreateGooglePurchaseDataSuccess] NG"));
				play.Wait(1);
				Assert.Equal(3, Play.Data.calculateRealMoney());
			}
			finally
			{
				Console.SetError(stderr);
				SetStore(null);
			}
		}
	}

	[Fact]
	public void SerialCodeGivesItsRealMoneyOnce()
	{
		using (var play = NewPlayer())
		{
			Open(play, "option");
			play.Tap("OptionPanel/buttons/serial");
			// Not granted while the server can't be reached, so not used either.
			Play.StopServer();
			// With the server down the code gets no answer and no message appears.
			SendCode(play, "5dc8tv1mh");
			play.Wait(1);
			Assert.False(play.Shown("msgPanel"));
			Play.StartServer();
			// Return restarts, so the client makes its handshake with the server again before the
			// second try.
			play.Return();
			Open(play, "option");
			play.Tap("OptionPanel/buttons/serial");
			SendCode(play, "5dc8tv1mh");
			play.Until(() => play.Shown("msgPanel"));
			Assert.Equal("ゆるたま[5]を入手しました", play.Message());
			// 3 plus the code's 5 gives 8; the same code sent again shows nothing and money stays
			// 8.
			play.Until(() => play.Text("MenuPanel/userinfo/realMoney") == "8");
			SendCode(play, "5dc8tv1mh");
			play.Wait(1);
			Assert.False(play.Shown("msgPanel"));
			Assert.Equal(8, Play.Data.calculateRealMoney());
		}
	}

	[Fact]
	public void VolumeIsSetAtOnceAndKeptInPlayerPrefs()
	{
		using (var play = NewPlayer())
		{
			Open(play, "option");
			play.Tap("OptionPanel/buttons/sounds");
			Assert.Equal("100", play.Text("OptionPanel/content/sounds/music/value"));
			// Typing into a slider sets its value; the volume is that value over 100, so 40 gives
			// 0.4 and 0 gives silence.
			play.Type("OptionPanel/content/sounds/music", "0");
			play.Type("OptionPanel/content/sounds/effect", "0");
			Assert.Equal(0f, SoundManager.Instance.musicSource.volume);
			Assert.Equal(0f, SoundManager.Instance.efxSource.volume);
			play.Tap("OptionPanel/content/sounds/close");
			// The title's and the map's music, asked for while silent, play once the volume is up.
			play.Return();
			Open(play, "option");
			play.Tap("OptionPanel/buttons/sounds");
			play.Type("OptionPanel/content/sounds/music", "40");
			Assert.Equal("40", play.Text("OptionPanel/content/sounds/music/value"));
			Assert.Equal(0.4f, SoundManager.Instance.musicSource.volume);
			play.Tap("OptionPanel/content/sounds/close");
			play.Tap("MenuPanel/footer/map");
			Assert.True(SoundManager.Instance.musicSource.isPlaying);
			play.Restart();
			// The music value is kept in PlayerPrefs under MUSIC and restored on start, and
			// effects stay at 0.
			Assert.Equal(40, PlayerPrefs.GetInt("MUSIC"));
			Assert.Equal(0.4f, SoundManager.Instance.musicSource.volume);
			Assert.Equal(0f, SoundManager.Instance.efxSource.volume);
		}
	}

	[Fact]
	public void ShopAndSpecialAttackRefusalsChangeNothing()
	{
		using (var play = NewPlayer())
		{
			Open(play, "shop");
			play.Tap("ShopPanel/content_list/gacha");
			Assert.Equal("ゆるたまが不足しています（必要数 5）", play.Message());
			play.Tap("ShopPanel/content_list/recovery");
			Assert.Equal("体力回復の必要はありません", play.Message());

			// 500 minus 450 leaves 50, below the level price of 100.
			Play.Data.updateReturnGameMoney(-450);
			Open(play, "hissatsu");
			play.Tap("PlayerInfoPanel/enter");
			Assert.Equal("おひねりが不足しています", play.Message());
			// Four more levels take attack 1 from 1 to its top, shown as "--" for the price.
			for (int i = 0; i < 4; i++) Play.Data.updateSPLevel(1);
			Open(play, "hissatsu");
			Assert.Equal("--", play.Text("PlayerInfoPanel/AttackInfo/pay"));
			play.Tap("PlayerInfoPanel/enter");
			Assert.StartsWith("最大のため", play.Message());
			// After each refusal money, real money and energy keep their starting values.
			Assert.Equal(50, Money(play));
			Assert.Equal(3, Play.Data.calculateRealMoney());
			Assert.Equal(10, Play.Data.playerEnergy);
		}
	}

	[Fact]
	public void UnknownExpiredOrEmptySerialCodesGiveNothing()
	{
		using (var play = NewPlayer())
		{
			Open(play, "option");
			play.Tap("OptionPanel/buttons/serial");
			foreach (var code in new[] { "nosuchcode", "pv6hjugf", "akjhg54k", "" })
			{
				// Each code is refused with no message, and after the wait both kinds of money are
				// unchanged.
				SendCode(play, code);
				Assert.False(play.Shown("msgPanel"));
			}
			play.Wait(1);
			Assert.Equal(3, Play.Data.calculateRealMoney());
			Assert.Equal(500, Play.Data.updateReturnGameMoney());
		}
	}

	[Fact]
	public void ApplyShadowPutsOffsetCopiesFirstAndScalesTheirAlpha()
	{
		var verts = new List<UIVertex>
		{
			new UIVertex { position = new Vector3(1, 2, 0), color = new Color32(10, 20, 30, 128) },
			new UIVertex { position = new Vector3(3, 4, 0), color = new Color32(10, 20, 30, 255) },
		};
		var shadow = new GameObject("shadow").AddComponent<Shadowed>();
		// The range's vertices are copied and moved by (1, -1) and tinted black, the copies taking
		// the range's place and the originals moving to the end. With graphic alpha on, the copy's
		// alpha is vertex alpha times 128 over 255: 128 gives 64, 255 gives 128.
		shadow.Apply(verts, new Color32(0, 0, 0, 128), 0, 2, 1f, -1f);
		Assert.Equal(4, verts.Count);
		Assert.Equal(new[] { 64, 128, 128, 255 }, verts.Select(v => (int)v.color.a));
		Assert.Equal(new[] { 2f, 4f, 1f, 3f }, verts.Select(v => v.position.x));
		Assert.Equal(new[] { 1f, 3f, 2f, 4f }, verts.Select(v => v.position.y));
		Assert.Equal(0, verts[0].color.r);
		// With graphic alpha off the copy takes the shadow colour's alpha, 100, as it stands.
		shadow.useGraphicAlpha = false;
		shadow.Apply(verts, new Color32(0, 0, 0, 100), 2, 3, 0f, 0f);
		Assert.Equal(100, verts[2].color.a);
	}
}
