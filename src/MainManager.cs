using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MainManager : SingletonMonoBehaviour<MainManager>
{
	public int SelectedPanel;/*シーン番号(1-スタート,2-メニュー,3-マップ,4-パーティー編成画面,5-?操作説明画面,6-戦闘)*/

	public int selectMapId;	/*ステージN番だよー*/
	public int selectPlayerId;/*pldata.idだよー*/

	public GameObject canvas;/*jikkennyou*/
	[SerializeField]
	GameObject ssView;
	[SerializeField]
	GameObject StartPanel;
	[SerializeField]
	GameObject MenuPanel;
	[SerializeField]
	GameObject MapPanel;
	[SerializeField]
	GameObject PlayerInfoPanel;
	[SerializeField]
	GameObject ItemInfoPanel;
	[SerializeField]
	GameObject BattalePanel;
	[SerializeField]
	GameObject ShopPanel;
	[SerializeField]
	GameObject OptionPanel;
	[SerializeField]
	GameObject NewsPanel;
	[SerializeField]
	GameObject msgPanel;
	[SerializeField]
	GameObject nowLoading;

	public AudioClip normalSound;
	public AudioClip battleSound;

	public bool first_check;
	/*UI*/
	public MenuController ctrlMenu()
	{
		return MenuPanel.GetComponent<MenuController>();
	}
	public BattleController ctrlBtl()
	{
		return BattalePanel.GetComponent<BattleController>();
	}
	public MapController ctrlMap()
	{
		return MapPanel.GetComponent<MapController>();
	}
	public NewsController ctrlNews()
	{
		return NewsPanel.GetComponent<NewsController>();
	}
	public MessagePanelScript scrMsgP()
	{
		return msgPanel.GetComponent<MessagePanelScript>();
	}

	void Awake()
	{
		//Prepair.
		if(this != SingletonMonoBehaviour<MainManager>.Instance){
			Destroy(SingletonMonoBehaviour<MainManager>.Instance.gameObject);
			objInit();
		}
		DontDestroyOnLoad(gameObject);

		StartPanel.SetActive(false);
		MenuPanel.SetActive(false);
		MapPanel.SetActive(false);
		PlayerInfoPanel.SetActive(false);
		ItemInfoPanel.SetActive(false);
		BattalePanel.SetActive(false);
		ShopPanel.SetActive(false);
		OptionPanel.SetActive(false);
		NewsPanel.SetActive(false);
		msgPanel.SetActive(false);
		switchingPanel(Define.START__PANEL);	//Start Panelから
	}

	void objInit()
	{
		foreach(Transform item in gameObject.transform)
		{
			switch(item.name)
			{
			case "loading":nowLoading = item.gameObject;break;
			case "Canvas":canvas = item.gameObject;break;
			}
		}
		ssView = GameObject.Find("View");
		foreach(Transform item in canvas.transform)
		{
			switch(item.name)
			{
			case "StartPanel":StartPanel = item.gameObject;break;
			case "BattalePanel":BattalePanel = item.gameObject;break;
			case "MapPanel":MapPanel = item.gameObject;break;
			case "PlayerInfoPanel":PlayerInfoPanel = item.gameObject;break;
			case "ItemInfoPanel":ItemInfoPanel = item.gameObject;break;
			case "ShopPanel":ShopPanel = item.gameObject;break;
			case "OptionPanel":OptionPanel = item.gameObject;break;
			case "MenuPanel":MenuPanel = item.gameObject;break;
			case "newsPanel":NewsPanel = item.gameObject;break;
			case "msgPanel":msgPanel = item.gameObject;break;
			}
		}
	}

	/*なんちゃって非同期？*/
	public IEnumerator setNowLoading(float sec = 30f)
	{
		nowLoading.SetActive(true);
		yield return new WaitForSeconds(sec);
		nowLoading.SetActiveEx(false);
	}

	public IEnumerator stopNowLoading(float sec = 1f)
	{
		StopCoroutine("setNowLoading");
		yield return new WaitForSeconds(sec);
		nowLoading.SetActiveEx(false);
	}

	//PanelのSwitching
	public void switchingPanel(int num)
	{
		//BattleのFINISHからメニュー閉じたち用
		if(num == Define.MENU___PANEL){
			MenuPanel.GetComponent<MenuController>().Init();
			return;
		}else if(num < 0){
			num *= -1;
		}
		if(SelectedPanel == Define.START__PANEL){
			StartCoroutine(setNowLoading(3f));
		}
		SelectedPanel = num;
		if(BattleController.btl != null){
			BattleController.btl = null;
		}

		/*中のものすべて削除するよ[0-3]:bg.mc.(itemL).flash*/
		foreach(Transform obj in ssView.transform){
			Destroy(obj.gameObject);
		}

		switch(num)
		{
		case Define.MAP____PANEL:
		case Define.BATTLE_PANEL:
			Application.targetFrameRate = 60;
			break;
		default:
			Application.targetFrameRate = 30;/*端末負荷軽減*/
			break;
		}

		/*初回のみ*/
		if(!first_check && num != Define.START__PANEL)
		{
			NewsPanel.GetComponent<NewsController>().Init();
			first_check = true;
		}

		switch(num)
		{
		case Define.MENU___PANEL:
		case Define.MAP____PANEL:
		case Define.PLAYER_PANEL:
		case Define.ITEM___PANEL:
		case Define.SHOP___PANEL:
		case Define.OPTION_PANEL:
			MenuPanel.GetComponent<MenuController>().Init();
			SingletonMonoBehaviour<MainManager>.Instance.resetUserStatus();
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySingle(normalSound);
			break;
		case Define.BATTLE_PANEL:
		default:
			MenuPanel.SetActive(false);
			if(num != Define.START__PANEL)SingletonMonoBehaviour<SoundManager>.Instance.PlaySingle(battleSound);
			break;
		}

		switch(num)
		{
		case Define.MAP____PANEL: break;
		case Define.BATTLE_PANEL: break;
		default: selectMapId = 0; break;
		}

		//===スタート
		if(num == Define.START__PANEL)
		{
			StartPanel.GetComponent<StartController>().Init();
		}else{
			StartPanel.SetActive(false);
		}

		//===おみやげ
		if(num == Define.ITEM___PANEL)
		{
			ItemInfoPanel.GetComponent<ItemInfoController>().Init();
		}else{
			ItemInfoPanel.SetActive(false);
		}

		//===パーティー
		if(num == Define.PLAYER_PANEL)
		{
			PlayerInfoPanel.GetComponent<PlayerController>().Init();
		}else{
			PlayerInfoPanel.SetActive(false);
		}

		//===商店
		if(num == Define.SHOP___PANEL)
		{
			ShopPanel.GetComponent<ShopController>().Init();
		}else{
			ShopPanel.SetActive(false);
		}

		//===設定
		if(num == Define.OPTION_PANEL)
		{
			OptionPanel.GetComponent<OptionController>().Init();
		}else{
			OptionPanel.SetActive(false);
		}

		//===マップ画面
		if(num == Define.MAP____PANEL)
		{
			MapPanel.SetActive(true);
			MapPanel.GetComponent<MapController>().Init();
		}else{
			MapPanel.SetActive(false);
		}

		//===戦闘画面
		if(num == Define.BATTLE_PANEL)
		{
			BattalePanel.SetActive(true);
			BattalePanel.GetComponent<BattleController>().Init();
		}else{
			BattalePanel.SetActive(false);
		}
	}

	public void resetUserStatus()
	{
		SingletonMonoBehaviour<Client>.Instance.GetUserInfo(new Client.Receiver(getUserInfoReturn));
	}

	void getUserInfoReturn(IDictionary response)
	{
		if(((string)response["status"]) == "OK")
		{
			int real_money = (Convert.ToInt32((string)response["real_money"]));
			SingletonMonoBehaviour<GameData>.Instance.updateRealMoney(real_money);
			
			//メニューが開いている場合
			if(MenuPanel.activeSelf)
			{
				SingletonMonoBehaviour<MainManager>.Instance.switchingPanel(Define.MENU___PANEL);	//メニュー画面
			}
		}
	}

	/*つかってるにゃん*/
	public IEnumerator moveStartPosition(GameObject move , Vector2 goal , float speed = 1 ) {
		Vector2 v2 = move.transform.position;
		while (v2 != goal) {
			move.transform.position = Vector2.MoveTowards(move.transform.position , new Vector2(goal.x , goal.y) , speed * Time.deltaTime);
			v2 = move.transform.position;
			yield return new WaitForSeconds(0.05f);
		}
	}

	public Transform SpriteStudioController(string full_name)
	{
		return InstantiateGameObject(Resources.Load(full_name) as GameObject , ssView.transform).transform;
	}

	public GameObject InstantiateGameObject (GameObject prefab , Transform parent)
	{
		GameObject go = Instantiate(prefab) as GameObject;
		Transform t = go. transform ;
		
		if(parent != null ) {
			t .SetParent (parent);
		}
		t .localPosition = Vector3 .zero;
		t .localRotation = Quaternion .identity;
		t .localScale = Vector3 .one;
		
		return go;
	}

	public void switchMapSelect(Transform parent , bool b = true)
	{
		Transform flag = null;

		foreach(Transform obj in parent)
		{
			if(obj.name == parent.name){
				flag = obj;
			}else if(obj.name == "_" + parent.name){
				obj.gameObject.SetActive(b);
			}
		}

		if(flag == null){
			return;
		}

		flag.GetComponent<Animator>().SetBool("check",b);
	}

	//Load画面
	public IEnumerator Load()
	{
		//Unity標準
#if UNITY_ANDROID
		Handheld.SetActivityIndicatorStyle (AndroidActivityIndicatorStyle.DontShow);
#elif UNITY_IOS
		Handheld.SetActivityIndicatorStyle (iOSActivityIndicatorStyle.WhiteLarge);
#endif

		Handheld.StartActivityIndicator();
		yield return new WaitForSeconds(0);
	}
	public int getPrefsInt(string keyStr){
		return PlayerPrefs.GetInt(keyStr,0);
	}
	public void setPrefsIntOne(string keyStr){
		PlayerPrefs.SetInt(keyStr,1);
	}
}
