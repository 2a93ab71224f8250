/*
 * Runs the battle panel for choosing one special card. OnClickOkunoteBtn opens the panel, pausing
 * the battle through BattleController.btl.IsDoing, and numbers each child slot from 1 upward using
 * the nested SetSpecialCard. A click on a usable slot goes to exeClickCard, which stores the
 * choice in BattleController.btl.SelectedSpecialCardNo and shows that card's explanation.
 * OnClickEnterBtn applies the card's effect, and endChoose then records it as used and closes the
 * panel; OnClickCloseBtn closes without using anything.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

public class BattleSpecialCardScript : MonoBehaviour {

	public static BattleSpecialCardScript BtlSPCard;
	[SerializeField]
	private GameObject contents;
	[SerializeField]
	private Text cardInfo;
	[SerializeField]
	private GameObject thisObj;

	public bool IsChoosing;

	//選択したカード
	public void exeClickCard(int n) {
		BattleController.btl.SelectedSpecialCardNo = n;
		// A number of zero or less shows the prompt text instead of a card explanation.
		if (n <= 0) {
			cardInfo.text = "選択してください。";
		} else {
			cardInfo.text = GameData.Instance.specialcard [n].explanation;
		}
	}
	//カードを引かないボタン
	public void OnClickCloseBtn () {
		// Clears the selection and resumes the battle without adding anything to usedSPcard.
		BattleController.btl.SelectedSpecialCardNo = 0;
		BattleController.btl.IsDoing = true;
		BtlSPCard = null;
		thisObj.SetActive(false);
	}
	//カードを左右入れ替え
	public void OnClickDirectionBtn () {
		SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.other);
		for (int i=0; i < contents.transform.childCount; i++) {
			var setSP = contents.transform.GetChild (i).GetComponent<SetSpecialCard> ();
			int no = setSP.cardNum;
			// Cards 1–5 and 6–10 form two pages, so 3 becomes 8 and 8 becomes 3, and each press
			// flips every slot to the other page.
			setSP.ini (no <= 5 ? no + 5 : no - 5);
		}
	}

	//穴埋め
	public void endChoose () {
		// Recording the number here is what turns the card gray, and makes it unclickable, the
		// next time the slots are filled.
		BattleController.btl.usedSPcard.Add (BattleController.btl.SelectedSpecialCardNo);
		IsChoosing = false;
		BattleController.btl.IsDoing = true;
		thisObj.SetActive (false);
		BtlSPCard = null;
		BattleController.btl.okunote_button_off ();
	}

	//おくのてボタン決定
	public void OnClickEnterBtn () {
		
		SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.exe);

		// With nothing chosen, the sound still plays but the panel stays open.
		if (BattleController.btl.SelectedSpecialCardNo == 0) {
			return;
		}
		
		var sp = GameData.Instance.specialcard [BattleController.btl.SelectedSpecialCardNo];

		// The card's type picks the effect; a type matching no case applies nothing but still
		// reaches endChoose and is marked used.
		if (sp.type == "replace") {
			MainManager.Instance.ctrlBtl ().OkunoteCardPatternChange (sp.valu);

		} else {
			switch (sp.type) {
			case "levelplus":
				BattleController.p_actor.efectSet ("levelplus", sp.turn, sp.valu);
				BattleController.p_actor.EffectPlaySet (3);
				break;

			case "refHP":
				BattleController.p_actor.hp.refreshPer (sp.valu);
				BattleController.p_actor.EffectPlaySet (1);

				break;
			case "refMP":
				BattleController.p_actor.efectSet ("refMP", sp.turn, sp.valu);
				BattleController.p_actor.EffectPlaySet (3);

				break;
			case "reset":	//カード配布リセット
				MainManager.Instance.ctrlBtl ().card_reset ();

				break;
			case "change":

				MainManager.Instance.ctrlBtl ().card_num_change (sp.valu);
				break;
		}
		}

		endChoose ();
	}

	public void OnClickOkunoteBtn () {

	SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.exe);

		//活性で分けて
		if (thisObj.activeSelf) {
			// A press while the panel is open closes it and resumes the battle, keeping whatever
			// selection was made.
			thisObj.SetActive (false);
			BattleController.btl.IsDoing = true;
			return;
		} else {

			IsChoosing = false;
			//アクション中　と　何かしら選択されていた場合
			if (BattleController.btl.IsDoing == false || BattleController.btl.SelectedSpecialCardNo > 0) {
					// Opening is refused while the battle is not accepting input (IsDoing false)
					// or while a card number above zero is still selected.
					return;
			}

			BattleController.btl.IsDoing = false;

			thisObj.SetActive (true);
			cardInfo.text = "選択してください。";

			//カードの情報を設定する
			for (int i = 0; i < contents.transform.childCount; i++) {
				var child = contents.transform.GetChild (i).gameObject;
				var setSP = child.GetComponent<SetSpecialCard> ();
				if (setSP == null) {
					setSP = child.AddComponent<SetSpecialCard> ();
				}
				// Slots are numbered by child order, so the first child shows card 1, whatever
				// page was shown before closing.
				setSP.ini (i + 1);
			}

		}

	}
		

	/// <summary>
	/// Per-slot component: ini binds the slot to a card number, takes sprite "sp_" plus that number
	/// from BattleController.btl.sprite_card, and decides whether clicks are accepted.
	/// </summary>
	private class SetSpecialCard : MonoBehaviour {
		int no;
		bool IsSelect;
		public int cardNum{ get{ return no; } }

		public void ini (int n) {
			no = n;

			this.GetComponent<Image> ().sprite = Array.Find<Sprite> (BattleController.btl.sprite_card, (Sprite sprite) => sprite.name.Equals ("sp_" + no));

			bool owned = GameData.Instance.specialcard [no].IsHas;
			var col = Color.white;

			// Owned and unused stays white and clickable, owned but already in usedSPcard turns
			// gray, and not owned turns black; only the first case sets IsSelect.
			if (owned) {
				if (BattleController.btl.usedSPcard.Any (used => used == no)) {
					IsSelect = false;
					col = Color.gray;
				} else {
					IsSelect = true;
				}	

			} else {
				IsSelect = false;
				col = Color.black;
			}

			this.GetComponent<Image> ().color = col;


			// Only slots without inspector-set listeners get a code listener, and clearing runtime
			// listeners first keeps repeated ini calls from stacking handlers.
			if (this.GetComponent<Button> ().onClick.GetPersistentEventCount() < 1) {
				this.GetComponent<Button> ().onClick.RemoveAllListeners ();
				this.GetComponent<Button> ().onClick.AddListener (() => OnClickOwnCard ());

			}
		}


		//おくのてカードを選択
		public void OnClickOwnCard () {
			if (!IsSelect) {
				return;
			}

			SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.other);
			// Reaches the panel through the grandparent transform, so slots must sit two levels
			// below the object holding BattleSpecialCardScript.
			this.transform.parent.parent.GetComponent<BattleSpecialCardScript> ().exeClickCard (no);
		}

	}


}
