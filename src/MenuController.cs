/*
 * Drives the menu header: it draws the player's name, level, energy, money and experience bars
 * from the shared GameData singleton, and it switches panels from the footer buttons. Init
 * repaints the header, first crediting any energy recovered since GameData.lastTime through calc,
 * and then sets IsStart so that Update starts a per-frame countdown to the next recovery tick.
 * When that countdown reaches zero, Update applies energy through calc and calls Init again. The
 * energy is written back into GameData, which holds all of the state; this class keeps only the
 * countdown flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class MenuController : MonoBehaviour
{
	#region パブリック
	#region セットアップ

	/// <summary>
	/// Init matches this object's children by GameObject name, and Update looks up its
	/// "energy_time" child, so renaming a child stops it from updating.
	/// </summary>
	[SerializeField] private GameObject userinfo;
	[SerializeField] private Text title_text;
	[SerializeField] private Text news_txt;

	#endregion

	#endregion
	/// <summary>
	/// Stays false until Init has drawn the header, so Update never reads the "energy_time" child
	/// before that.
	/// </summary>
	bool IsStart = false; 

	void Update()
	{
		if (IsStart) {
			// The countdown only runs while energy is below the cap for the current level, which
			// is level[playerLevel].energy.
			if (SingletonMonoBehaviour<GameData>.Instance.playerEnergy < SingletonMonoBehaviour<GameData>.Instance.level [SingletonMonoBehaviour<GameData>.Instance.playerLevel].energy) {
                // Time left until the next tick, worked out as lastTime plus one recovery interval
                // minus now.
                System.TimeSpan to_future_time = SingletonMonoBehaviour<GameData>.Instance.lastTime.Add(new TimeSpan(0, 0, Define.RECOVERY_TIME_SEC)) - DateTime.Now;
                if (to_future_time.TotalSeconds >= 0)
                {
                    // The remaining time is added to DateTime zero so it can be formatted. For
                    // example, 125 seconds shows as "あと02:05"; any whole hours are dropped by the
                    // "mm:ss" format.
                    userinfo.transform.FindChild("energy_time").GetComponent<Text>().text = "あと" + new System.DateTime (0).Add(to_future_time).ToString("mm:ss");
                }
                // At exactly zero both branches run, so the label shows "00:00" before energy is
                // applied.
                if (to_future_time.TotalSeconds <= 0)
                {
                    int num = (int)(to_future_time.TotalSeconds / Define.RECOVERY_TIME_SEC);
                    if (num == 1)
                    {
                        calc(1, true);
                    }
                    else
                    {
                        calc(num, false);
                    }
                    // Init recomputes recovery from lastTime and repaints every header element.
                    Init();
                }
			}
		}
	}
		
	/// <summary>
	/// Lets other code pause or resume the countdown; Init always turns it back on.
	/// </summary>
	public void switchUpdate(bool b){
		this.IsStart = b; 
	}

	public void titleChange (string val){
		this.title_text.text = val; 
	}

	#region ボタンアクション
	public void OnClickMap() {
		SingletonMonoBehaviour<MainManager>.Instance.switchingPanel (Define.MAP____PANEL);
		SingletonMonoBehaviour<SoundManager>.Instance.EffectSoundPlay(SoundManager.EffectSound.footer);
	}

	public void OnClickPlayer() {
		SingletonMonoBehaviour<MainManager>.Instance.switchingPanel (Define.PLAYER_PANEL);
		SingletonMonoBehaviour<SoundManager>.Instance.EffectSoundPlay(SoundManager.EffectSound.footer);
	}

	public void OnClickItem() {
		SingletonMonoBehaviour<MainManager>.Instance.switchingPanel (Define.ITEM___PANEL);
		SingletonMonoBehaviour<SoundManager>.Instance.EffectSoundPlay(SoundManager.EffectSound.footer);
	}

	public void OnClickShop() {
		SingletonMonoBehaviour<MainManager>.Instance.switchingPanel (Define.SHOP___PANEL);
		SingletonMonoBehaviour<SoundManager>.Instance.EffectSoundPlay(SoundManager.EffectSound.footer);
	}

	public void OnClickOption() {
		SingletonMonoBehaviour<MainManager>.Instance.switchingPanel (Define.OPTION_PANEL);
		SingletonMonoBehaviour<SoundManager>.Instance.EffectSoundPlay(SoundManager.EffectSound.footer);
	}


	#endregion

	#region 初期化
	public void Init()
	{
		gameObject.SetActive(true);

		if(SingletonMonoBehaviour<GameData>.Instance.playerEnergy < SingletonMonoBehaviour<GameData>.Instance.level[SingletonMonoBehaviour<GameData>.Instance.playerLevel].energy)
		{
			// Updateした時間
			DateTime after_time = DateTime.Now;
			TimeSpan to_future_time = after_time - SingletonMonoBehaviour<GameData>.Instance.lastTime;
			// Elapsed time is cut down to whole recovery intervals. For example, 2.5 intervals
			// since lastTime credits 2.
			calc((int)(to_future_time.TotalSeconds / Define.RECOVERY_TIME_SEC), false);
		}

		// A level counts as maxed when the level table has no key for playerLevel + 1. The "level"
		// and "header_bar_exp" cases both rely on this.
		int nextLevel = SingletonMonoBehaviour<GameData>.Instance.playerLevel + 1;
	
		foreach (Transform obj in userinfo.transform) {
			switch(obj.gameObject.name){

			case "name" :
				obj.gameObject.GetComponent<Text>().text = SingletonMonoBehaviour<GameData>.Instance.username;
				break;

			case "level" :
				string lvl = string.Empty;
				// For example, at level 10 with no key 11, the label reads "レベル10/max".
				if (!SingletonMonoBehaviour<GameData>.Instance.level.Keys.Any (lv => lv == nextLevel)) {
					lvl = "/max";
				}
				obj.gameObject.GetComponent<Text>().text = "レベル" + 
					SingletonMonoBehaviour<GameData>.Instance.playerLevel + lvl;
				break;

			case "header_bar_tairyoku" :
				// The energy bar's range follows the current level's cap, so a level-up widens the
				// bar on the next Init.
				obj.gameObject.GetComponent<Slider>().maxValue = SingletonMonoBehaviour<GameData>.Instance.level[SingletonMonoBehaviour<GameData>.Instance.playerLevel].energy;
				obj.gameObject.GetComponent<Slider>().value = SingletonMonoBehaviour<GameData>.Instance.playerEnergy;
				obj.gameObject.GetComponent<SliderScript>().changedValueToMax();
				break;

			case "realMoney" :
				// Passes 0 and shows the amount the call returns; the money case below does the
				// same.
				obj.gameObject.GetComponent<Text>().text =	string.Empty + SingletonMonoBehaviour<GameData>.Instance.calculateRealMoney(0);
				break;

			case "gameMoney" :
				obj.gameObject.GetComponent<Text>().text = 	string.Empty + 
					SingletonMonoBehaviour<GameData>.Instance.updateReturnGameMoney(0);
				break;

			case "header_bar_exp" :
				if (SingletonMonoBehaviour<GameData>.Instance.level.Keys.Any (lv => lv == nextLevel)) {
					obj.gameObject.GetComponent<Slider>().maxValue = SingletonMonoBehaviour<GameData>.Instance.level[nextLevel].need_exp;
					obj.gameObject.GetComponent<Slider>().value = SingletonMonoBehaviour<GameData>.Instance.updateReturnExp(0);
				} else {
					// At the maximum level there is no need_exp to fill toward, so the bar is
					// pinned full at 1 of 1.
					float val = 1.0f;
					obj.gameObject.GetComponent<Slider>().maxValue = val;
					obj.gameObject.GetComponent<Slider>().value = val;
				}
				break;

			case "energy_time" :
				// Cleared here; Update fills it in on the next frame when energy is below the cap.
				obj.gameObject.GetComponent<Text>().text = string.Empty;
				break;

			}
		}
		IsStart = true; 
	}

	/// <summary>
	/// With fromNow, the new timestamp is the current time. Otherwise lastTime moves forward by val
	/// whole intervals, so a partly elapsed interval still counts toward the next tick. For
	/// example, with val 3 the timestamp becomes lastTime plus 3 × RECOVERY_TIME_SEC.
	/// </summary>
	void calc(int val = 0,bool fromNow=true){

		int num = SingletonMonoBehaviour<GameData>.Instance.playerEnergy + val;
		int lvmax = SingletonMonoBehaviour<GameData>.Instance.level [SingletonMonoBehaviour<GameData>.Instance.playerLevel].energy;
		DateTime? dt;
		if (fromNow) {
			dt = DateTime.Now;
		} else {
			dt = SingletonMonoBehaviour<GameData>.Instance.lastTime.Add (new TimeSpan (0, 0, Define.RECOVERY_TIME_SEC * val));
		}
		// Passes val while the current energy plus val stays within the level cap; otherwise it
		// passes the cap value lvmax to updateEnergy.
		int gain = lvmax >= num ? val : lvmax; 
		SingletonMonoBehaviour<GameData>.Instance.updateEnergy (gain, dt);
	}
	#endregion
}
