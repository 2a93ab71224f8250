/*
 * Exercises the battle screen through the Play harness. Each test builds a Play, makes a new
 * player and opens a stage from the map with StartBattle. It then fixes the dealt cards with Deal,
 * plays turns with Turn, and closes the battle with Finish, checking Play.Data and what is shown.
 * Some tests call Restart to check that the result was saved.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleTests
{
	/// <summary>
	/// This prefix starts every path on the battle screen and has to match the scene's object name
	/// exactly as it is spelled.
	/// </summary>
	const string Battle = "BattalePanel/";

	// From the map: the stage, the first player, the confirmation, and the battle opened.
	static void StartBattle(Play play, int stage)
	{
		// The stage is selected and its info view opened in code, so the taps only have to confirm
		// it. The wait of 5.5 seconds lets the opening play out before the battle is expected to
		// be taking input.
		MainManager.Instance.selectMapId = stage;
		MainManager.Instance.ctrlMap().OpenInfoView(stage);
		play.Tap("MapPanel/exeButton");
		play.Tap("MapPanel/exeButton");
		play.Message("yes");
		play.Wait(5.5f);
		Assert.True(BattleController.btl.IsDoing);
	}

	static BattleCardScript Card(Play play, string owner, int n)
	{
		// An owner of "e" picks the enemy's card area; any other string picks the player's.
		return play.Find(Battle + (owner == "e" ? "enemyCardArea/e#" : "playerCardArea/p#") + n).GetComponent<BattleCardScript>();
	}

	static void Deal(Play play, string owner, int n, int kind, int number)
	{
		// Overwrites what was dealt, so a turn's outcome no longer depends on the random deal.
		var card = Card(play, owner, n);
		card.CardNumber = kind;
		card.LeftTopNum = number;
	}

	// Taps the cards in order, starts the turn and plays it out.
	static void Turn(Play play, params int[] cards)
	{
		foreach (int n in cards) play.Tap(Battle + "playerCardArea/p#" + n);
		play.Tap(Battle + "buttons/battle_start");
		// Steps at most 600 frames, stopping when the next turn is ready (IsDoing again) or the
		// finish view appears. Running out of frames does not fail here; the caller's asserts
		// catch it.
		for (int i = 0; i < 600 && !BattleController.btl.IsDoing && !play.Shown(Battle + "statusArea/finish"); i++) play.Step();
	}

	// The finish tap, then a tap on the result until it leads back to the map.
	static void Finish(Play play)
	{
		play.Tap(Battle + "statusArea/finish/image");
		play.Wait(1);
		// Up to eight taps, each followed by 15 seconds, to get through the result screens before
		// the map is required.
		for (int i = 0; i < 8 && play.Shown(Battle + "resultArea"); i++)
		{
			play.Tap(Battle + "resultArea");
			play.Wait(15);
		}
		Assert.True(play.Shown("MapPanel"));
	}

	/// <summary>
	/// Marks stage 1 cleared, since every test built on this opens stage 2 or later.
	/// </summary>
	static Play Ready(int seed = 1)
	{
		var play = new Play(seed: seed);
		play.NewPlayer();
		Play.Data.updateClearMap(1);
		return play;
	}

	[Fact]
	public void ABattleWonClearsTheStageAndPays()
	{
		using (var play = Ready())
		{
			StartBattle(play, 2);
			int money = Play.Data.updateReturnGameMoney();
			var enemy = Play.Data.enemy[2];
			// With the enemy at 1 hp and the player's 5 against the enemy's 1, one turn wins the
			// battle.
			BattleController.e_actor.hp.val = 1;
			Deal(play, "e", 1, 2, 1);
			Deal(play, "p", 1, 1, 5);
			Turn(play, 1);
			Assert.True(play.Shown(Battle + "statusArea/finish"));
			Finish(play);
			Assert.True(Play.Data.map[2].IsClear);
			Assert.Equal(money + enemy.drop_money, Play.Data.updateReturnGameMoney());
			// From a new player: the drop's exp lifts the level to 2 and leaves the drop minus
			// level 2's need_exp. Energy becomes level 2's value, and the next stage, 3, is
			// selected.
			Assert.Equal((2, enemy.drop_exp - Play.Data.level[2].need_exp), (Play.Data.playerLevel, Play.Data.playerExp));
			Assert.Equal(Play.Data.level[2].energy, Play.Data.playerEnergy);
			Assert.Equal(3, MainManager.Instance.selectMapId);
			play.Until(() => play.Text("MenuPanel/userinfo/realMoney") == "4");
			// After the restart, the cleared stage and the level must come back from the save.
			play.Restart();
			Assert.True(Play.Data.map[2].IsClear);
			Assert.Equal(2, Play.Data.playerLevel);
		}
	}

	[Fact]
	public void ABattleLostLeavesTheStageUncleared()
	{
		using (var play = Ready())
		{
			StartBattle(play, 2);
			// The player's single hp and the enemy's 5 against the player's 1 make this turn a
			// loss.
			BattleController.p_actor.hp.val = 1;
			Deal(play, "e", 1, 1, 5);
			Deal(play, "p", 1, 1, 1);
			Turn(play, 1);
			Finish(play);
			Assert.False(Play.Data.map[2].IsClear);
			Assert.Equal(500, Play.Data.updateReturnGameMoney());
		}
	}

	[Fact]
	public void GuardDividesTheDamageAndDefAndLevelplusLastTheirTurns()
	{
		using (var play = Ready())
		{
			StartBattle(play, 2);
			var p = BattleController.p_actor;
			var e = BattleController.e_actor;
			// Plays count turns with the enemy on kind 1, 4 and the player on the given kind, 3.
			// Each turn records the enemy's hp loss when the kind is 1, otherwise the player's.
			// The player's hp is restored afterwards so the next run starts full.
			int[] Turns(int count, int kind)
			{
				var lost = new int[count];
				for (int turn = 0; turn < count; turn++)
				{
					int hp = p.hp.val, ehp = e.hp.val;
					Deal(play, "e", 1, 1, 4);
					Deal(play, "p", 1, kind, 3);
					Turn(play, 1);
					lost[turn] = kind == 1 ? ehp - e.hp.val : hp - p.hp.val;
				}
				p.hp.val = p.hp.max;
				return lost;
			}
			// the enemy's level 2 x 4 on a guard 3 card: divided by level 1 + 3 / 2, then halved by def from the
			// turn after it is set, for one turn
			p.efectSet("def", 1, 50);
			Assert.Equal(new[] { 4, 2, 4 }, Turns(3, 2));
			// (level 1 + 2) x 3 for the one turn of levelplus
			p.efectSet("levelplus", 1, 2);
			Assert.Equal(new[] { 9, 3 }, Turns(2, 1));
		}
	}

	[Fact]
	public void SpecialAttacksCostMpCanBeTakenBackAndWantMp()
	{
		using (var play = Ready())
		{
			StartBattle(play, 2);
			var p = BattleController.p_actor;
			var e = BattleController.e_actor;
			p.mp.val = 10;
			Deal(play, "p", 1, 5, 3);
			Deal(play, "e", 1, 2, 1);
			// Tapping the card opens the special attack list; choosing the node closes it. A
			// second tap on the card asks to take the special back, and "yes" leaves the order
			// list empty.
			play.Tap(Battle + "playerCardArea/p#1");
			play.Tap(Battle + "SpecialAttackArea/Contents/SpecialAttackNode(Clone)");
			Assert.False(play.Shown(Battle + "SpecialAttackArea"));
			play.Tap(Battle + "playerCardArea/p#1");
			Assert.Equal("必殺技「ケンパンチ」を取り消します。よろしいですか？", play.Message("yes"));
			Assert.Empty(BattleController.btl.orderList);
			play.Tap(Battle + "playerCardArea/p#1");
			play.Tap(Battle + "SpecialAttackArea/Contents/SpecialAttackNode(Clone)");
			Turn(play);
			// Expected result: mp from 10 to 8, and the enemy's hp 34 less 3 x 4 / 2 = 6, giving
			// 28.
			Assert.Equal((8, 34 - 3 * 4 / 2), (p.mp.val, e.hp.val));
			// With no mp the same special is refused once the turn is started.
			p.mp.val = 0;
			Deal(play, "p", 1, 5, 3);
			Deal(play, "e", 1, 2, 1);
			play.Tap(Battle + "playerCardArea/p#1");
			play.Tap(Battle + "SpecialAttackArea/Contents/SpecialAttackNode(Clone)");
			play.Tap(Battle + "buttons/battle_start");
			play.Wait(0.5f);
			Assert.Equal("MPが足りません", play.Text(Battle + "MP(Clone)"));
		}
	}

	[Fact]
	public void AnOkunoteCardIsUsedOncePerBattle()
	{
		using (var play = Ready())
		{
			Play.Data.updateGetSpecialCard(4);
			StartBattle(play, 2);
			play.Tap(Battle + "buttons/battle_okunote");
			var cards = Enumerable.Range(1, 5).Select(n => play.Find(Battle + "specialCardArea/contents/card_" + n).GetComponent<Image>()).ToArray();
			// Only special card 4 was given; it is drawn white while card 1 is black.
			Assert.Equal(new[] { Color.black, Color.white }, new[] { cards[0].color, cards[3].color });
			play.Tap(Battle + "specialCardArea/direction");
			Assert.Equal("sp_9", cards[3].sprite.name);
			play.Tap(Battle + "specialCardArea/direction");
			play.Tap(Battle + "specialCardArea/contents/card_4");
			Assert.Equal(Play.Data.specialcard[4].explanation, play.Text(Battle + "specialCardArea/cardInfo"));
			play.Tap(Battle + "specialCardArea/enter");
			// Entering the card sets the number on all five player cards to 5. The okunote button
			// then stays off for the rest of the battle, even after a turn.
			Assert.All(Enumerable.Range(1, 5), n => Assert.Equal(5, Card(play, "p", n).LeftTopNum));
			Assert.False(play.Find(Battle + "buttons/battle_okunote").GetComponent<Button>().enabled);
			Turn(play, 1);
			Assert.False(play.Find(Battle + "buttons/battle_okunote").GetComponent<Button>().enabled);
		}
	}

	[Fact]
	public void TheSpeedButtonTurnsBothFightersAndEachBattleStartsAtX1()
	{
		using (var play = Ready())
		{
			StartBattle(play, 2);
			play.Tap(Battle + "buttons/speed");
			var fighters = new[] { BattleController.p_actor, BattleController.e_actor };
			// One tap sets both fighters, body and effect, to rate 2.
			Assert.All(fighters, a => Assert.Equal((2f, 2f), (a.ssroot.RateTimeAnimation, a.ssefct.RateTimeAnimation)));
			Assert.Equal(Color.white, play.Find(Battle + "buttons/speed").GetComponent<Image>().color);
			Play.Data.WriteSaveData();
			play.Return();
			// The saved speed survives the return to the map, yet the next battle's fighters start
			// at rate 1.
			Assert.Equal(2, Play.Data.switchSpeed());
			StartBattle(play, 2);
			Assert.Equal(1f, BattleController.p_actor.ssroot.RateTimeAnimation);
			Assert.Equal(1f, BattleController.e_actor.ssroot.RateTimeAnimation);
		}
	}

	[Fact]
	public void RetireSpendsTheEnergyAndNoGoesOn()
	{
		using (var play = Ready())
		{
			int energy = Play.Data.playerEnergy;
			StartBattle(play, 2);
			play.Tap(Battle + "buttons/retire");
			// "no" leaves the battle open; only "yes" retires, and after the restart the energy is
			// down by the stage's cost.
			Assert.Equal("リタイアします。よろしいですか？\n※体力は戻りません", play.Message("no"));
			Assert.True(play.Shown("BattalePanel"));
			play.Tap(Battle + "buttons/retire");
			play.Message("yes");
			Assert.True(play.Shown("MapPanel"));
			play.Restart();
			Assert.Equal(energy - Play.Data.map[2].cost, Play.Data.playerEnergy);
		}
	}

	[Fact]
	public void TheTutorialGuidesTheFirstBattle()
	{
		// No Ready here: a new player's first battle is stage 1, where the tutorial runs.
		using (var play = new Play())
		{
			play.NewPlayer();
			StartBattle(play, 1);
			const string tutorial = "CanvasTutorial(Clone)/";
			Assert.All(Enumerable.Range(1, 5), n => Assert.Equal(1, Card(play, "p", n).CardNumber));
			foreach (var back in new[] { "back0_all", "back1_eCardClear", "back2_pCardClear", "back2_pCardClear" })
			{
				play.Tap(tutorial + back);
				// The start button must be off after each tutorial tap, except after the final
				// pCardClear tap once that view is gone.
				Assert.Equal(back == "back2_pCardClear" && !play.Shown(tutorial + "back2_pCardClear"), play.Find(Battle + "buttons/battle_start").GetComponent<Button>().enabled);
			}
			Assert.Equal("選び終わったら\n戦闘開始ボタンを押して下さい", play.Text(tutorial + "MsgArea_Top"));
			// 100 hp keeps the enemy alive through the first turn, and 10 mp pays for the special
			// in the next.
			BattleController.e_actor.hp.val = 100;
			BattleController.p_actor.mp.val = 10;
			Turn(play, 1);
			Assert.Equal(6, BattleTutorialScript.btl_tutorial.rtnTutorialPattern());
			Assert.Equal(5, Card(play, "p", 5).CardNumber);
			play.Tap(tutorial + "back2_pCardClear");
			play.Tap(Battle + "playerCardArea/p#5");
			Assert.Equal(8, BattleTutorialScript.btl_tutorial.rtnTutorialPattern());
			play.Tap(Battle + "SpecialAttackArea/Contents/SpecialAttackNode(Clone)");
			BattleController.e_actor.hp.val = 1;
			Turn(play, 5);
			Assert.Equal(9, BattleTutorialScript.btl_tutorial.rtnTutorialPattern());
			play.Tap(tutorial + "back0_all");
			// The last tap ends the tutorial, which clears its static instance.
			Assert.Null(BattleTutorialScript.btl_tutorial);
		}
	}

	[Fact]
	public void WinningStage47TheFirstTimePlaysTheEnding()
	{
		using (var play = Ready())
		{
			for (int n = 2; n <= 46; n++) Play.Data.updateClearMap(n);
			// one exp short of the top level
			Play.Data.ExpCalculation(Play.Data.level.Values.Sum(l => l.need_exp) - 1);
			StartBattle(play, 47);
			BattleController.e_actor.hp.val = 1;
			Deal(play, "e", 1, 1, 1);
			Deal(play, "p", 1, 1, 5);
			// The win's exp covers the last missing point, so the player ends at level 30.
			Turn(play, 1);
			Finish(play);
			Assert.Equal("―こうして、奪われたすべての着ぐるみを取り戻すことが出来た―", play.Text("OPED(Clone)/box_test"));
			// Seven taps run through the ending before the wait removes it.
			for (int i = 0; i < 7; i++) play.Tap("OPED(Clone)");
			play.Wait(1);
			Assert.Null(GameObject.Find("OPED(Clone)"));
			play.Restart();
			Assert.True(Play.Data.ending);
			Assert.Equal(30, Play.Data.playerLevel);
		}
	}
}
