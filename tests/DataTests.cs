/*
 * Checks GameData's rules through Play.Data: a fresh game's defaults, a save written with
 * WriteSaveData and read back after Restart, experience, energy, item and clear rules, and which
 * attacks the gacha may pick. Each test holds a Play in a using block, so an error logged while it
 * runs fails it on Dispose. Play.Data returns GameData.Instance, and the tests read it again after
 * a restart instead of keeping the old reference.
 */
using System;
using System.Linq;
using Xunit;

public class DataTests
{
	[Fact]
	public void NewGameLoadsTheTablesWithStarterAttacksAndFullEnergy()
	{
		using (var play = new Play())
		{
			var data = Play.Data;
			// A new game has user_status -1; after a save is read back it is 1.
			Assert.Equal(-1, data.user_status);
			Assert.Equal(47, data.map.Count);
			Assert.Equal(47, data.enemy.Count);
			Assert.Equal(new[] { 1, 6, 11 }, data.playerHissatsuAll.Values.Where(s => s.IsUse).Select(s => s.id));
			Assert.False(data.map[1].IsClear);
			Assert.Equal(data.level[1].energy, data.playerEnergy);
		}
	}

	[Fact]
	public void SavedGameIsReadOnTheNextStart()
	{
		using (var play = new Play())
		{
			var data = Play.Data;
			// Level 2's need_exp plus one reaches level 2 with 1 point left over, which the
			// restart must keep.
			data.ExpCalculation(data.level[2].need_exp + 1);
			data.updateReturnGameMoney(300);
			data.updateClearMap(1);
			data.updateGetItem(1);
			data.addNewHissatsu(2);
			data.WriteSaveData();
			play.Restart();
			data = Play.Data;
			Assert.Equal(1, data.user_status);
			Assert.Equal((2, 1, 300), (data.playerLevel, data.playerExp, data.updateReturnGameMoney()));
			Assert.True(data.map[1].IsClear && data.collectionitem[1].IsHas && data.player[1].sp[2].IsUse);
			Assert.False(data.map[2].IsClear);
		}
	}

	[Fact]
	public void ExpEnergyItemsAndClearsFollowTheirRules()
	{
		using (var play = new Play())
		{
			var data = Play.Data;
			data.updateEnergy(-5);
			// Level 2's need plus level 3's need minus one stops one point short of level 3, so
			// the level is 2 and the spare points are level 3's need minus one. Energy was lowered
			// by 5 first, yet it ends at level 2's full energy, so levelling up refills it.
			data.ExpCalculation(data.level[2].need_exp + data.level[3].need_exp - 1);
			Assert.Equal((2, data.level[3].need_exp - 1, data.level[2].energy), (data.playerLevel, data.playerExp, data.playerEnergy));
			// Adding 100 stops at the current level's energy.
			data.updateEnergy(100);
			Assert.Equal(data.level[2].energy, data.playerEnergy);
			// updateGetItem returns the id when the item is new and 0 when it is already owned.
			Assert.Equal(5, data.updateGetItem(5));
			Assert.Equal(0, data.updateGetItem(5));
			data.updateClearMap(3);
			data.updateClearMap(3);
			data.WriteSaveData();
			play.Restart();
			Assert.True(Play.Data.map[3].IsClear);
			Assert.True(Play.Data.collectionitem[5].IsHas);
		}
	}

	[Fact]
	public void GachaGivesANewAttackOrALevelButNeverPastTheTop()
	{
		using (var play = new Play())
		{
			var data = Play.Data;
			// top is the highest level that splevel lists for attack 1's type; the loop raises
			// attack 1 from level 1 to that top.
			int top = data.splevel.Values.Where(l => l.type == data.playerHissatsuAll[1].type).Max(l => l.level);
			for (int i = 1; i < top; i++) data.updateSPLevel(1);
			for (int i = 0; i < 40; i++)
			{
				// With attack 1 at its top it is never drawn; the draws repeat the same way
				// because Play seeds Random with 1.
				int id = data.rtnGetHissatsuId_Player();
				Assert.NotEqual(1, id);
				var before = data.playerHissatsuAll[id];
				bool owned = before.IsUse;
				int level = before.level;
				data.GetPlayerHissatsu();
				// The result is read from the actor's own list, so the grant must show there and
				// not only in playerHissatsuAll.
				var after = data.player[before.actor].sp[id];
				Assert.True(after.IsUse);
				Assert.Equal(owned ? level + 1 : 1, after.level);
			}
		}
	}
}
