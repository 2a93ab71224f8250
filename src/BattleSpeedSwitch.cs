/*
 * Keeps a battle speed toggle button's tint in step with the speed stored in GameData and pushes
 * that speed to the player's and enemy's animations.
 */
using UnityEngine;

public class BattleSpeedSwitch : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		// Dimmed gray is the starting tint; OnEnable corrects it once the stored speed is read.
		this.GetComponent <UnityEngine.UI.Image>().color = new Color (0.5f, 0.5f, 0.5f, 0.9f);
	}

	void OnEnable () {
		//読み込んだ時点の速度を取得し設定する
		if (GameData.Instance.switchSpeed () == Define.BATTLE_SPEED_HIGH) {
			this.GetComponent <UnityEngine.UI.Image>().color = new Color (1f, 1f, 1f, 1f);
		} else {
			this.GetComponent <UnityEngine.UI.Image>().color = new Color (0.5f, 0.5f, 0.5f, 0.9f);
		}

	}

	//速度変更ボタン
	public void OnClickBtn () {

		SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.other);
		
		// The value returned by switchSpeed(true) decides the tint: full white when it equals
		// BATTLE_SPEED_HIGH, dimmed otherwise.
		if (GameData.Instance.switchSpeed (true) == Define.BATTLE_SPEED_HIGH) {
			this.GetComponent <UnityEngine.UI.Image>().color = new Color (1f, 1f, 1f, 1f);
		} else {
			this.GetComponent <UnityEngine.UI.Image>().color = new Color (0.5f, 0.5f, 0.5f, 0.9f);
		}

		//現状の速度取得し反映する
		int speed = GameData.Instance.switchSpeed ();
		// The speed is read again and copied to both actors' body and effect animation rates, so
		// the change applies mid-battle.
		BattleController.p_actor.ssroot.RateTimeAnimation = speed;
		BattleController.p_actor.ssefct.RateTimeAnimation = speed;
		BattleController.e_actor.ssroot.RateTimeAnimation = speed;
		BattleController.e_actor.ssefct.RateTimeAnimation = speed;
	}

}
