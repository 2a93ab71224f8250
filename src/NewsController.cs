/*
 * Shows the startup dialogs in a fixed order: first the server news, then any pending presents,
 * and after that the controller hides itself. CheckBox steps a small state held in current_box.
 * Each step sends a Client request whose callback either opens a panel or calls CheckBox again to
 * skip ahead. Closing a panel through OnClickCloseBtn also calls CheckBox, so the user walks
 * through the steps one close at a time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public class NewsController : MonoBehaviour
{
	#region パブリック
	#region セットアップ

	
	#endregion
	// ニュース
	[SerializeField] private GameObject newsObject;
	[SerializeField] private Text newsText;
	[SerializeField] private Image newsImage;
	// プレゼント
	[SerializeField] private GameObject presentObject;
	[SerializeField] private Text presentTitle;
	[SerializeField] private Text presentText;
	/// <summary>
	/// Holds the step: empty means nothing has been shown yet, "news" means information was
	/// requested, and "present" means presents were requested. Init resets it to empty.
	/// </summary>
	private string current_box = string.Empty;


	/// <summary>
	/// Hides the panel that was passed in and moves on to the next step, so both the news and
	/// present panels must route their close button through here.
	/// </summary>
	public void OnClickCloseBtn(GameObject obj){
		SingletonMonoBehaviour<SoundManager>.Instance.EffectSoundPlay(SoundManager.EffectSound.close);
		obj.SetActive(false);
		CheckBox ();
	}

	#endregion

	#region 初期化
	public void Init(){
		current_box = string.Empty;
		gameObject.SetActive(true);
		CheckBox ();
	}
	#endregion

	/// <summary>
	/// A third call, made while the step is "present", falls into the default case and closes the
	/// whole news object.
	/// </summary>
	void CheckBox(){
		switch (current_box) {
		case "" :
			current_box = "news";
			SingletonMonoBehaviour<Client>.Instance.getInformation (showInformation);
			break;
		case "news" :
			current_box = "present";
			SingletonMonoBehaviour<Client>.Instance.getPresent (showPresent);
			break;
		default :
			this.gameObject.SetActive (false);
			break;
		}
	}

	void showInformation (IDictionary response){
		if ((string)response ["status"] == "OK") {
			newsObject.SetActive (true);
			// A response id of "1" shows the fixed image instead of text.
			if ((string)response ["id"] == "1") {
				newsImage.gameObject.SetActiveEx (true);
				newsText.gameObject.SetActiveEx (false);
			} else {
				newsImage.gameObject.SetActiveEx (false);
				newsText.gameObject.SetActiveEx (true);
				newsText.text = (string)response ["txt"];
			}
		} else if (SingletonMonoBehaviour<MainManager>.Instance.SelectedPanel == Define.OPTION_PANEL) {
			MessagePanelScript msg = SingletonMonoBehaviour<MainManager>.Instance.scrMsgP ();
			msg.Init (false, false, true);
			msg.txt.text = "表示できるお知らせはありません";
			msg.ok.onClick.AddListener (() => {
				CheckBox ();
			});
		} else {
			CheckBox ();
		}
	}

	void showPresent (IDictionary response){
		if ((string)response ["status"] == "OK") {


			IList pre_list = (IList)response ["pre_list"];
			if (pre_list.Count > 0) {
				string txt = string.Empty;
				int num = 0;
				// Every entry adds its title to the text, but only "game_money" entries add their
				// count to num, which is credited below.
				foreach(IDictionary re in pre_list){
					txt += "\n「" + re ["title"] + "」";
					if ((string)re ["type"] == "real_money") {
						// 課金通貨
						txt += "\n" + "ゆるたま(" + re ["count"] + ")";
					} else if((string)re ["type"] == "game_money"){
						//ゲーム内通貨
						txt += "\n" + "おひねり(" + re ["count"] + ")";
						num += Convert.ToInt32 (re ["count"]);
					} 
				}
				// User status is reset first. The game-money total is then added, the save is
				// written, and only after that is the panel shown.
				SingletonMonoBehaviour<MainManager>.Instance.resetUserStatus();
				// ゲーム内通貨処理
				if (num > 0) {
					SingletonMonoBehaviour<GameData> .Instance.updateReturnGameMoney (num);
				}
				// 表示
				SingletonMonoBehaviour<GameData> .Instance.WriteSaveData ();
				presentObject.SetActive (true);
				presentText.text = txt;

			} else {
				CheckBox ();
			}
		} else {
			CheckBox ();
		}
	}
}
