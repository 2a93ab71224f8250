/*
 * Plays the title, the name form, the map and a battle start by taps through Play. The tests check
 * account creation, a returning player's path, refused names, which stages open after clears and
 * how the arrows move, the energy a stage costs and energy coming back over time.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
	[Fact]
	public void NewPlayerGoesFromTheTitleToTheMapWithAnAccount()
	{
		using (var play = new Play())
		{
			// touch_to_ stays hidden until first_p is tapped, and that tap starts the music.
			MainManager.Instance.switchingPanel(1);
			play.Wait(2);
			Assert.False(play.Shown("StartPanel/touch_to_"));
			play.Tap("StartPanel/first_p");
			Assert.True(SoundManager.Instance.musicSource.isPlaying);
			play.Wait(1);
			Assert.True(play.Shown("StartPanel/touch_to_"));
			play.NewPlayer("たろう");
			Assert.True(play.Shown("MapPanel"));
			Assert.Equal("たろう", play.Text("MenuPanel/userinfo/name"));
			// The new account shows 3 real money from the presents and 500 game money, with the
			// save file and the login values in PlayerPrefs.
			Assert.Equal("3", play.Text("MenuPanel/userinfo/realMoney"));
			Assert.Equal("500", play.Text("MenuPanel/userinfo/gameMoney"));
			Assert.True(File.Exists(Path.Combine(play.save, "origindata.txt")));
			Assert.Equal(Play.Data.userid.ToString(), PlayerPrefs.GetString("user_id"));
			Assert.NotEqual("", PlayerPrefs.GetString("login_hash"));
		}
	}

	[Fact]
	public void ReturningPlayerGoesStraightToTheMap()
	{
		using (var play = new Play())
		{
			play.NewPlayer("じろう");
			play.Restart();
			// user_status 1 makes the title go straight to the map without the opening story.
			Assert.Equal(1, Play.Data.user_status);
			play.Wait(3);
			play.Tap("StartPanel/first_p");
			play.Tap("StartPanel/touch_to_");
			Assert.True(play.Shown("MapPanel"));
			Assert.Null(GameObject.Find("OPED(Clone)"));
			Assert.Equal("じろう", play.Text("MenuPanel/userinfo/name"));
			// The news may still show presents or already be closed.
			play.Until(() => play.Shown("newsPanel/presentObject") || !play.Shown("newsPanel"));
		}
	}

	[Fact]
	public void EmptyOrFullWidthSpaceNamesAreRefused()
	{
		using (var play = new Play())
		{
			play.Wait(3);
			play.Tap("StartPanel/first_p");
			play.Tap("StartPanel/touch_to_");
			// Both the empty name and one holding a full-width space give the same message, and
			// user_status stays -1.
			foreach (var name in new[] { "", "た　ろう" })
			{
				play.Type("StartPanel/new_panel_/input", name);
				play.Tap("StartPanel/new_panel_/OK");
				Assert.Equal("有効な名前を入力してください", play.Message());
			}
			Assert.Equal(-1, Play.Data.user_status);
		}
	}

	[Fact]
	public void ClearedStagesOpenTheNextAndTheArrowsFollow()
	{
		using (var play = new Play())
		{
			play.NewPlayer();
			Play.Data.updateClearMap(1);
			Play.Data.updateClearMap(2);
			// Moving to another footer screen and back redraws the map with stages 1 and 2
			// cleared, selecting stage 3, the first not cleared.
			play.Tap("MenuPanel/footer/hissatsu");
			play.Tap("MenuPanel/footer/map");
			Assert.Equal(3, MainManager.Instance.selectMapId);
			string Stage(int n) => play.Find($"MapPanel/mapSelectArea/area_1/map_{n}/map_{n}").GetComponent<Image>().sprite.path;
			Assert.Equal(("Sprites/japan_normal/map_1", "Sprites/japan_next/map_3", "Sprites/japan_unable/map_4"), (Stage(1), Stage(3), Stage(4)));
			// Left is off at the newest open stage, and tapping locked stage 4 keeps the selection
			// at 3.
			Assert.False(play.Find("MapPanel/mapInfotArea/popup_left").GetComponent<Button>().enabled);
			play.Tap("MapPanel/mapSelectArea/area_1/map_4/map_4");
			Assert.Equal(3, MainManager.Instance.selectMapId);
			// Right moves to lower stages, 3 to 2 to 1.
			play.Tap("MapPanel/mapInfotArea/popup_right");
			play.Tap("MapPanel/mapInfotArea/popup_right");
			Assert.Equal(1, MainManager.Instance.selectMapId);
			Assert.Equal("体力-" + Play.Data.map[1].cost, play.Text("MapPanel/mapInfotArea/gamecost"));
			// Holding left for 1.5 seconds moves back up to stage 3.
			Assert.Null(CommandScreen.Press(Play.Canvas + "MapPanel/mapInfotArea/popup_left", true));
			play.Wait(1.5f);
			Assert.Equal(3, MainManager.Instance.selectMapId);
			Assert.Equal(Play.Data.map[3].name, play.Text("MapPanel/mapInfotArea/map_name"));
		}
	}

	[Fact]
	public void BattleStartNeedsTheStagesEnergy()
	{
		using (var play = new Play())
		{
			play.NewPlayer();
			// Energy is set to 1; the second player's stage start needs 2, and adding 5 lets it
			// begin.
			Play.Data.updateEnergy(1 - Play.Data.playerEnergy);
			play.Tap("MapPanel/exeButton");
			play.Tap("MapPanel/playerInfoArea/popup_right");
			Assert.Equal(2, MainManager.Instance.selectPlayerId);
			play.Tap("MapPanel/exeButton");
			Assert.Equal("必要な体力(2)が不足しています", play.Message());
			Play.Data.updateEnergy(5);
			play.Tap("MapPanel/exeButton");
			play.Message("yes");
			play.Wait(3);
			Assert.True(play.Shown("BattalePanel"));
			Assert.Equal(2, play.Find("Main Camera/View").transform.childCount);
			Assert.Equal("Sprites/card/base_0", play.Find("BattalePanel/enemyCardArea/e/Image").GetComponent<Image>().sprite.path);
		}
	}

	[Fact]
	public void EnergyComesBackOneEvery300Seconds()
	{
		using (var play = new Play())
		{
			play.NewPlayer();
			int full = Play.Data.playerEnergy;
			// Four points are spent 301 seconds ago, so one comes back at once, leaving full minus
			// 3, and the timer shows 04 or 05 minutes to the next one.
			Play.Data.updateEnergy(-4, DateTime.Now.AddSeconds(-301));
			play.Tap("MenuPanel/footer/map");
			Assert.Equal(full - 3, Play.Data.playerEnergy);
			Assert.Matches("あと0[45]:[0-9][0-9]", play.Text("MenuPanel/userinfo/energy_time"));
		}
	}
}
