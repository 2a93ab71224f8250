/*
 * Runs the title screen. Update shows the touch prompt once 2.5 seconds have passed since Init. A
 * tap then either starts the opening and the name form when no user is saved, or switches to the
 * map. A confirmed name is checked and sent to account creation, and the server's reply is saved
 * before the map opens.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class StartController : MonoBehaviour {
	private const float waiting = 2.5f;
	[SerializeField] private GameObject touch_to_;
	[SerializeField] private GameObject new_panel_;
	[SerializeField] private GameObject first_p;
	private bool IsTouch;
	public AudioClip startSound;
	private float timer;
	
	void Update(){
		if(!IsTouch){
			timer += Time.deltaTime;
		}
		
		if(timer > waiting && !IsTouch){
			touch_to_.SetActive(true);
			IsTouch=true;
		}
    }
	
	public void OnClickFirstPanel(){
		SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.other);
		first_p.SetActive(false);
		SoundManager.Instance.PlaySingle(startSound);
	}
	
	public void OnClickPanelTo(){
		SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.other);
		exeClickPanelTo();
	}

	//   ----------  ここから先は画面遷移終了時にinitializeされる  ---------- 
	public void Init(){
		this.gameObject.SetActive(true);
		first_p.SetActive(true);
		touch_to_.SetActive(false);
		new_panel_.SetActive(false);
		timer = 0;
		IsTouch = false;
	}
	
	//   パネルをどうのとか   
	private void exeClickPanelTo(){
		// ユーザ情報が無い時は新規作成フォームを出す
		if(GameData.Instance.user_status < 0){
			// When first_check is set, a tap with no user data does nothing at all.
			if(!MainManager.Instance.first_check){
				StartCoroutine(MainManager.Instance.setNowLoading(3f));
				GameObject op = (Instantiate(Resources.Load("Prefabs/OPED")) as GameObject);
				new_panel_.SetActive(true);
				op.GetComponent<MovScript>().Opening();
			}
		}else{
			MainManager.Instance.switchingPanel(Define.MAP____PANEL);
		}
		timer = 0;
	}
	
	public void OnClickInputNameOK(InputField ipt){
		SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.exe);
		string s = ipt.text;
		// なまえのばりでーしょん
		bool isValid = true;
		// Rejects empty names and names containing a full-width space; half-width spaces pass.
		if(s == string.Empty){ isValid = false; }
		if(s.Contains("　")){ isValid = false; }
		
		// バリデーションエラーならメッセージパネルを出す
		if(!isValid){
			MessagePanelScript msg = MainManager.Instance.scrMsgP();
			msg.Init(false,false,true);
			msg.txt.text = "有効な名前を入力してください";
			msg.ok.onClick.AddListener(()=>{msg.OnClickOkeyBtn();});
			return;
		}
		
		PlayerPrefs.DeleteAll();
		
		// アカウント作成チェック
		Client.Instance.CreateAccount(s, createNewUserNewRecord);
	}
	
	// 新規アカウントのゲスト情報をセーブ
	private void createNewUserNewRecord(IDictionary response) {
		if((string)response["status"] == "OK"){
			int userId = Convert.ToInt32((string)response["user_id"]);
			GameData.Instance.userid = userId;
			GameData.Instance.username = (string)response["user_name"];
			GameData.Instance.user_status = 1;
			GameData.Instance.WriteSaveData();

			PlayerPrefs.DeleteAll();
			PlayerPrefs.SetString("user_id", userId.ToString());
			PlayerPrefs.SetString("login_hash", (string)response["login_hash"]);
			PlayerPrefs.Save();
			
			MainManager.Instance.first_check = false;
			MainManager.Instance.switchingPanel(Define.MAP____PANEL);
		}
	}
	
}
