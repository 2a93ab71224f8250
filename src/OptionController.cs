/*
 * Runs the options screen: it opens sub-boxes, help web pages, a support mail draft and
 * serial-code redemption. OnClickObj and Init show and hide the boxes under content, remembering
 * the open one in content_box. EnterSendCode checks an entered code against GameData's code table.
 * A "game_money" code is credited at once. A "real_money" code first goes to the server, and the
 * success callback calls EnterSendCode again with realMoneyGranted set, so the code is marked used
 * and confirmed only after the server has agreed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class OptionController : MonoBehaviour
{
	#region 定数
	private const string MAIL_ADRESS = "support@support-desk.example";
	// 改行を表す文字
	private const string NEW_LINE_STRING = "\n";
	// 本文用注意書き
	private const string CAUTION_STATEMENT = "--以下は消さないでください---\n";
	#endregion
	#region パブリック
	#region セットアップ

	[SerializeField] private GameObject content;
	[SerializeField] private Text tmp_newsTest;
	#endregion
	/// <summary>
	/// The box opened last; OnClickClose and Init both hide it.
	/// </summary>
	private GameObject content_box;
	// サーバーがゆるたまを増やした後の呼び出し中
	private bool realMoneyGranted;
	#endregion

	#region ボタンアクション
	public void OnClickClose(GameObject obj){
		SingletonMonoBehaviour<SoundManager>.Instance.EffectSoundPlay(SoundManager.EffectSound.close);
		obj.SetActive(false);
		content_box.SetActive(false);
	}

	/// <summary>
	/// The "news" box opens the news controller's sequence in its place; any other box is shown
	/// inside content.
	/// </summary>
	public void OnClickObj(GameObject box){
		SingletonMonoBehaviour<SoundManager>.Instance.EffectSoundPlay(SoundManager.EffectSound.other);
		if (box.name == "news") {
			SingletonMonoBehaviour<MainManager>.Instance.ctrlNews ().Init();
		} else {
			content.SetActive (true);
			box.SetActive (true);
		}
		content_box = box;
	}

	public void OnClickHelpURLContent(GameObject btn){
		string url = string.Empty;
		// The button's GameObject name decides which help page opens.
		switch (btn.name) {

		case "kousiki":
			url = "http://www.game-portal.example/";
			break;

		case "riyoukiyaku" :
			url = "http://www.game-portal.example/rule/";
			break;

		case "privacy" :
			url = "http://www.game-portal.example/privacy/";
			break;

		case "tokuteisyou" :
			url = "http://www.game-portal.example/law/";
			break;

		case "option_howto" :
			url = "http://www.game-portal.example/howto_battle/";
			break;
		
		}
		Application.OpenURL(url);
	}

	public void OnClickHelpSupportMail(){
		OpenMailer ();
	}

	#endregion

	#region メール送信
	void OpenMailer(){
		string subject = "きぐるみ奪還計画";
		string modelname = SystemInfo.deviceModel;

		// Two blank lines go first so the user's own text can sit above the caution line and the
		// device details.
		string dataToEmail = NEW_LINE_STRING + NEW_LINE_STRING + CAUTION_STATEMENT
			+ NEW_LINE_STRING;
		dataToEmail = dataToEmail + "Device   : "
			+ modelname + NEW_LINE_STRING;

		dataToEmail = dataToEmail + "User     : "
			+ SingletonMonoBehaviour<GameData>.Instance.userid 
			+ NEW_LINE_STRING;

		dataToEmail = dataToEmail + "OS       : " + SystemInfo.operatingSystem
			+ NEW_LINE_STRING;

		dataToEmail = dataToEmail + "Ver      : " + Application.version
			+ NEW_LINE_STRING;

		dataToEmail = dataToEmail + "Language : "
			+ Application.systemLanguage
			+ NEW_LINE_STRING;

		// Subject and body are URL-escaped so the line breaks and Japanese text survive inside the
		// mailto query.
		dataToEmail = System.Uri.EscapeDataString(dataToEmail);
		subject = System.Uri.EscapeDataString(subject);

		Application.OpenURL("mailto:support@support-desk.example"
			+ "?subject=" + subject + "&body=" + dataToEmail);
	}

	#endregion

	#region 初期化
	public void Init()
	{
		gameObject.SetActive(true);
		SingletonMonoBehaviour<MainManager>.Instance.ctrlMenu().titleChange("オプション");
		//開く時にリセット
		content.SetActive(false);
		if (content_box != null) {
			content_box.SetActive(false);
		}

		// 子
		foreach (Transform obj in content.transform) {
			// Children whose names contain "bg" stay visible and all others are hidden, so every
			// box starts closed.
			if (!obj.name.Contains("bg")) {
				obj.gameObject.SetActive (false);
			}
		}
	}
	#endregion

	public void EnterSendCode(InputField ipt){
		// Each failed check returns silently, with no message shown to the user.
		if (ipt.text == string.Empty) {
			return;
		}

		Dictionary<int, GameData.OriginalCode> tmp = SingletonMonoBehaviour<GameData> .Instance.rtnCode ();

		// 入力したコード番号のものが存在するか
		if (!tmp.Any (aaa => aaa.Value.code == ipt.text)) {
			return;
		} 
		// Check済み
		int code_no = tmp.FirstOrDefault (aaa => aaa.Value.code == ipt.text).Key;
		// A code already marked used is ignored.
		if (SingletonMonoBehaviour<GameData> .Instance.checkOriginalCode (code_no)) {
			return;
		} 
		// 使用期間をオーバーしていないか
		if (DateTime.Now > tmp [code_no] .deadline) {
			return;
		} 
		// 入力した情報をセット
		switch (tmp [code_no].type) {
		case "real_money":
			// サーバー側にRealmoneyを増やすリクエスタ。処理済みにして完了を表示するのは増えてから
			if (!realMoneyGranted) {
				string code = ipt.text;
				// The field is cleared before the request and the code is kept for the callback.
				// If the server does not answer "OK", nothing is marked and the field stays empty.
				ipt.text = string.Empty;
				SingletonMonoBehaviour<Client>.Instance.
				setRealmoneyUpdate(tmp[code_no].count, (r) => exeUsingCodeSuccess(r, ipt, code), "SerialCode[" + code + "]");
				return;
			}
			break;

		case "game_money" :
			SingletonMonoBehaviour<GameData> .Instance.updateReturnGameMoney (tmp [code_no].count);
			break;
		}
		//　処理済みにし、登録情報の削除
		SingletonMonoBehaviour<GameData> .Instance.addOriginalCode (code_no);
		// Panel の切り替え
		SingletonMonoBehaviour<MainManager>.Instance.switchingPanel(2);
		// 完了を表示
		MessagePanelScript msg = SingletonMonoBehaviour<MainManager>.Instance.scrMsgP().GetComponent
			<MessagePanelScript > ();
		msg.Init(false,false,true);
		switch (tmp [code_no].type) {
		case "real_money":
			msg.txt.text = "ゆるたま[" + tmp [code_no].count + "]を入手しました";
			break;

		case "game_money" :
			msg.txt.text = "おひねり[" + tmp [code_no].count + "]を入手しました";
			break;
		}
		msg.ok.onClick.AddListener(() => {msg.OnClickOkeyBtn();});
		//Save
		SingletonMonoBehaviour<GameData> .Instance.WriteSaveData ();
		ipt.text = string.Empty;
	}

	/// <summary>
	/// On "OK" the code is put back into the field and EnterSendCode runs again with the flag set,
	/// which skips the request and goes on to mark the code, show the message and save. The flag is
	/// cleared afterwards so the next code goes to the server again.
	/// </summary>
	void exeUsingCodeSuccess(IDictionary responsse, InputField ipt, string code){
		if ((string)responsse ["status"] == "OK") {
			realMoneyGranted = true;
			ipt.text = code;
			EnterSendCode (ipt);
			realMoneyGranted = false;
			SingletonMonoBehaviour<MainManager>.Instance.resetUserStatus ();
			SingletonMonoBehaviour<GameData>.Instance.WriteSaveData();
		}
	}
}
