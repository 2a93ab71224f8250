/*
 * Checks that the name field cuts input without splitting a character, and that the save file does
 * not hold its field names in plain text yet JSONs.Read returns its values.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SaveAndInputTests
{
	[Fact]
	public void NameIsCutTo20BytesWithoutSplittingACharacter()
	{
		using (var play = new Play())
		{
			play.Wait(3);
			play.Tap("StartPanel/first_p");
			play.Tap("StartPanel/touch_to_");
			play.Type("StartPanel/new_panel_/input", "あいうえおかきくけこ");
			// Six of the ten kana are kept: at 3 bytes each in UTF-8, six take 18 bytes and a
			// seventh would need 21.
			Assert.Equal("あいうえおか", play.Find("StartPanel/new_panel_/input").GetComponent<UnityEngine.UI.InputField>().text);
		}
	}

	[Fact]
	public void SaveFileIsEncryptedAndReadsBack()
	{
		using (var play = new Play())
		{
			Play.Data.updateReturnGameMoney(1234);
			Play.Data.WriteSaveData();
			string file = File.ReadAllText(Path.Combine(play.save, "origindata.txt"));
			Assert.DoesNotContain("gameMoney", file);
			var read = Object.FindObjectOfType<JSONs>().Read<GameData.SaveData>("origindata");
			Assert.Equal(1234, read.gameMoney);
			Assert.Equal(new[] { 1, 6, 11 }, read.specialattack.ConvertAll(s => s.id));
		}
	}
}
