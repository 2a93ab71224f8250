/*
 * Steps through a fixed sequence of battle tutorial screens, each showing a highlight backdrop, an
 * optional arrow and a message. Awake hides every element, then either destroys the object when
 * GameData says the tutorial is not needed, or builds the sequence and shows the first step. Each
 * OnClickTouch hides the current step and shows the next one. Steps flagged to stop ignore touches
 * until setNextPattern is called. Each step also sets BattleController.btl.IsDoing, so the battle
 * only takes input on the steps that allow it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class BattleTutorialScript : MonoBehaviour {
	[SerializeField]
	GameObject back0_all;
	[SerializeField]
	GameObject back1_eCardClear;
	[SerializeField]
	GameObject back2_pCardClear;
	[SerializeField]
	GameObject back3_btlStartClear;
	[SerializeField]
	GameObject back4_HissatsuClear;
	[SerializeField]
	GameObject arrow1_mp;
	[SerializeField]
	GameObject arrow2_Hissatu;
	[SerializeField]
	GameObject arrow3_enemyCard;
	[SerializeField]
	GameObject arrow4_playerCard;
	[SerializeField]
	Text MsgArea_Top;
	[SerializeField]
	Text MsgArea_Bottom;

	/// <summary>
	/// Key of the step on screen: 0 before the first step, and steps are keyed from 1.
	/// </summary>
	int currentNo;

	/// <summary>
	/// While true, touches are ignored; steps with stop_value 1 or switchStop set it, and only
	/// setNextPattern clears it.
	/// </summary>
	bool stop;

	/// <summary>
	/// Assigned only when the tutorial runs, and reset to null by end_tutorial.
	/// </summary>
	public static BattleTutorialScript btl_tutorial;

	void Awake () {
		stop = false;

		gameobjectExtensions.SetActiveEx (back0_all, false);
		gameobjectExtensions.SetActiveEx (back1_eCardClear, false);
		gameobjectExtensions.SetActiveEx (back2_pCardClear, false);
		gameobjectExtensions.SetActiveEx (back3_btlStartClear, false);
		gameobjectExtensions.SetActiveEx (back4_HissatsuClear, false);
		gameobjectExtensions.SetActiveEx (arrow1_mp, false);
		gameobjectExtensions.SetActiveEx (arrow2_Hissatu, false);
		gameobjectExtensions.SetActiveEx (arrow3_enemyCard, false);
		gameobjectExtensions.SetActiveEx (arrow4_playerCard, false);
		gameobjectExtensions.SetActiveEx (MsgArea_Top.gameObject, false);
		gameobjectExtensions.SetActiveEx (MsgArea_Bottom.gameObject, false);

		if (!GameData.Instance.IsNeed_BtlTutorial) {
			
		stringExtensions.Log ("....delete_tutorial");
		end_tutorial();
		return;

		}

		btl_tutorial = this;

		// The sequence must exist before OnClickTouch, which moves currentNo from 0 to 1 and shows
		// the first step.
		patterns = createOpeningPattern ();
		OnClickTouch();


	}


	void end_tutorial() {
		btl_tutorial = null;
		Destroy (this.gameObject);

	}

	public int rtnTutorialPattern() {
		return currentNo;
	}

	public void switchStop() {
		stop = true;
	}

	/// <summary>
	/// Resumes a stopped sequence and advances straight to the next step.
	/// </summary>
	public void setNextPattern() {
		stop = false;
		OnClickTouch();
	}

	public void exceptionNonPattern() {
		end_tutorial();
	}

	/// <summary>
	/// Hides the current step without advancing; it expects currentNo to already name a step.
	/// </summary>
	public void allDeActive() {
		var pattern = patterns [currentNo];
		gameobjectExtensions.SetActiveEx (pattern.arrow, false);
		gameobjectExtensions.SetActiveEx (pattern.back, false);
		gameobjectExtensions.SetActiveEx (pattern.msgBox.gameObject, false);
	}

	//タッチしたら呼び出されるやつ
	public void OnClickTouch () {		//タッチしたとき呼ばれる
		if (stop) {
			return;
		}

		SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.other);

		SetAction pattern;
		// Nothing is shown yet on the first call, so hiding is skipped while currentNo is 0.
		if (0 < currentNo) {
			pattern = patterns [currentNo];

			gameobjectExtensions.SetActiveEx (pattern.back, false);
			gameobjectExtensions.SetActiveEx (pattern.arrow, false);

			if (pattern.txt != string.Empty) {
				gameobjectExtensions.SetActiveEx (pattern.msgBox.gameObject, false);
			}
		}

		currentNo++;
		// With nine steps, the touch after step 9 makes currentNo 10, which exceeds the count and
		// ends the tutorial.
		if (patterns.Count < currentNo) {
			end_tutorial();
			return;
		}

		pattern = patterns [currentNo];
		gameobjectExtensions.SetActiveEx (pattern.back, true);
		gameobjectExtensions.SetActiveEx (pattern.arrow, true);

		if (pattern.txt != string.Empty) {
			gameobjectExtensions.SetActiveEx (pattern.msgBox.gameObject, true);

			// The child named "Image" inside the message box is the next-key marker, shown only
			// when show_next_value is 1.
			pattern.msgBox.text = pattern.txt;
			//キー は見えるかどーかにも続く
			gameobjectExtensions.SetActiveEx (pattern.msgBox.gameObject.transform.FindChild("Image").gameObject, pattern.show_next_value == 1 ? true : false);
		}

		// A stop step stays on screen until setNextPattern is called, so the player must carry out
		// the prompted battle action rather than touch.
		if (pattern.stop_value == 1) {
			stop = true;
		}

		if (BattleController.btl != null) {
			// Steps that leave setIsDoing unset pass false and block battle input; only the steps
			// asking for the start button and the '!' card pass true.
			BattleController.btl.IsDoing = pattern.setIsDoing;
		}

	}

	Dictionary<int, SetAction> patterns;

	Dictionary<int, SetAction> createOpeningPattern () {

	// Counter giving keys 1, 2, 3 and so on in the order steps are added, so list order is display
	// order.
	int a = 1;

	//文章、鍵有り無し

		List<SetAction> set_action = new List<SetAction> ();

		set_action.Add (new SetAction () {no = a++, back = back0_all , msgBox = MsgArea_Top,  txt = "このゲームのバトルは\n配られたカードを選んで戦います", show_next_value = 1});

		set_action.Add (new SetAction () {no = a++, back = back1_eCardClear, arrow = arrow3_enemyCard, msgBox = MsgArea_Top,  txt = "この部分には\n敵キャラに配られたカードが並びます", show_next_value = 1});
		set_action.Add (new SetAction () {no = a++, back = back2_pCardClear, arrow = arrow4_playerCard, msgBox = MsgArea_Top,  txt = "この部分には\nプレイヤーに配られたカードが並びます", show_next_value = 1});
		set_action.Add (new SetAction () {no = a++, back = back2_pCardClear, msgBox = MsgArea_Top,  txt = "さっそく好きなカードを１～５枚選んでください\nカードの数字は、行動順や攻撃力などに影響します", show_next_value = 1});

		//試しに開始を選ばせて見よう
		set_action.Add (new SetAction () {no = a++, back = back3_btlStartClear, msgBox = MsgArea_Top,  txt = "選び終わったら\n戦闘開始ボタンを押して下さい", stop_value = 1, setIsDoing=true});

		set_action.Add (new SetAction () {no = a++, back = back2_pCardClear, arrow = arrow1_mp, msgBox = MsgArea_Top,  txt = "攻撃が当たると\nMPが蓄積されます", show_next_value = 1});
		set_action.Add (new SetAction () {no = a++, back = back2_pCardClear, arrow = arrow2_Hissatu, msgBox = MsgArea_Top,  txt = "MPを貯めて「！」マークのカードを選ぶと必殺技が使用できます。\n「！」マークのカードを選択してください。", stop_value = 1, setIsDoing=true});

		set_action.Add (new SetAction () {no = a++, back = back4_HissatsuClear, msgBox = MsgArea_Bottom,  txt = "必殺技リストが表示されます。表示されている必殺技を選択してから戦闘開始を押して下さい。", stop_value = 1});

		set_action.Add (new SetAction () {no = a++, back = back0_all, msgBox = MsgArea_Top,  txt = "敵キャラのHPが0になるかプレイヤーのHPが0になればバトル終了です。", show_next_value = 1});

		// Keys come from no, so a duplicate number would make ToDictionary throw.
		return set_action.ToDictionary (action => action.no);
	}

	/// <summary>
	/// One tutorial step: the objects to show, its text, and flags where 1 means on for stop_value
	/// and show_next_value.
	/// </summary>
	class SetAction {
		public int no;
		public string txt;
		public GameObject back;
		public GameObject arrow;
		public Text msgBox;
		public int stop_value;
		public int show_next_value;
		public bool setIsDoing;
	}
}
