/*
 * Handles one numbered stage marker on the map: which image it shows, whether it can be picked,
 * and what picking it does. Stage 1 is always pickable, and any other stage becomes pickable once
 * the stage before it in GameData.Instance.map is cleared. exeClick deselects the stage picked
 * before, brings this marker to the front, records it in MainManager.Instance.selectMapId and
 * opens its info view. selectSet adds a map move and the selected image.
 */
using UnityEngine;
using System;

public class MapObjectScript : MonoBehaviour {

	public int IdxNumber;

	//マップを選択状態にする
	public void selectSet () {
		//最低一回は呼び出す
		exeClick ();
		// Runs even when exeClick declined because the stage is not pickable.
		MainManager.Instance.ctrlMap().MoveMap (this.transform.position);		//オブジェクトのポジションを移動

		//選択しているものが画像を変更
		if (GameData.Instance.map [IdxNumber].IsClear) {
			changeImage ("normal");
		} else {
			changeImage ("next");
		}

	}

	/// <summary>
	/// For example, IdxNumber 4 is pickable only when map[3].IsClear.
	/// </summary>
	bool IsChoose() {
		//IdxNumberが1だった場合は選択可能
		if (IdxNumber == 1)
			return true;

		return GameData.Instance.map [IdxNumber - 1].IsClear;

	}

	//セーブデータをロードしている場合
	//呼ばれる処理
	public void Init () {
		//null を弾く
		if (IdxNumber == 0)
			return;

		//クリアしているものは値を変更通常の色
		if (GameData.Instance.map [IdxNumber].IsClear) {
			changeImage ("normal");

		} else if (!IsChoose()) {		//さわれないやつ == もどす
			// Locked stages get the unable image, while a pickable stage that is not cleared keeps
			// its current sprite.
			changeImage ("unable");
		}
		MainManager.Instance.switchMapSelect (this.transform.parent.transform, false);
	}

	private void changeImage (string s) {

		// Any other name leaves the sprite unchanged.
		switch (s) {
		case "next":
		case "normal":
		case "unable":
			break;

		default:
			return;
		}

		var sprites = UnityEngine.Resources.LoadAll<UnityEngine.Sprite>("Sprites/japan_" + s);
		this.GetComponent <UnityEngine.UI.Image>().sprite = Array.Find(sprites, (UnityEngine.Sprite sprite) => sprite.name.Equals("map_" + IdxNumber));

	}

	public void exeClick () {

		if (!IsChoose ())
			return;

		SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.exe);

		//一つ前のやつは未選択こーどを実行する
		if (0 < MainManager.Instance.selectMapId) {
			MainManager.Instance.ctrlMap ().SelectCheckOff (MainManager.Instance.selectMapId);
		}

		//同じ階層で最後に移動させます
		this.transform.parent.transform.SetAsLastSibling();
		// Moving both the parent and the grandparent to the end of their sibling lists makes Unity
		// UI draw this marker above its neighbours.
		this.transform.parent.parent.transform.SetAsLastSibling();

		MainManager.Instance.switchMapSelect (this.transform.parent.transform, true);

		//自分をセットしておく
		MainManager.Instance.selectMapId = IdxNumber;
		MainManager.Instance.ctrlMap ().OpenInfoView (IdxNumber);

	}


}
