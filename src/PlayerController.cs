/*
 * Drives the special-move screen: it lists one player's usable special moves, shows the chosen
 * move's image and level-up cost, and levels the move up after a paid confirmation. Init picks the
 * player remembered in MainManager and calls switchingPlayer, which rebuilds the list and shows
 * its first usable move through viewInfoImage. viewInfoImage stores the move and player indices
 * that exeClickEnter reads later, so a move must be shown before the enter button does anything.
 * The left and right buttons cycle the player index within 1 to 3.
 */
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour {

	[SerializeField]
	private GameObject ListBox;				//  選手一覧リストボックス
	[SerializeField]
	private GameObject ActorTitle_text;		//選手の学校・名前表示テキスト
	[SerializeField]
	private GameObject ActorImage;			//選手の必殺技の画像表示イメージ
	[SerializeField]
	private GameObject AttackInfo;			// 画面右下の、選手情報表示のオブジェクト

	/// <summary>
	/// Both indices start at 0, which exeClickEnter treats as nothing selected; viewInfoImage sets
	/// them from the shown move's id and actor.
	/// </summary>
	private int selectedPlayerIdx;	//viewInfoImage(次に押された必殺技)する時に使う必殺技と選手のインデックス
	private int selectedAttackIdx;

	private GameData.Player selectedPlayer;				//選手情報
	/// <summary>
	/// Loaded once in Awake; viewInfoImage searches it by sprite name.
	/// </summary>
	private Sprite[] hissatsu_sprite;					//必殺技の画像{リストはResourcesのSprite/player_hissatsu　の中に入っている}


	void Awake()
	{
		//Spriteフォルダの中に選手の攻撃リソース保管
		hissatsu_sprite = Resources.LoadAll<Sprite>("Sprites/player_hissatsu");
	}

	// Lボタン押下でRボタンにスイッチング +- 選手の必殺技と辻評価値をスイッチ
	public void OnClickLeftRight(int n = 1)
	{
		SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.other);
		// The index wraps within 1..3: with n = 1 from 3 it becomes 4 and wraps to 1; with n = -1
		// from 1 it becomes 0 and wraps to 3.
		this.selectedPlayerIdx += n;

		// IDが0なら右から(固定ID1〜3がでる)、IDが4ならLから（固定idのどれかが出る）
		if (this.selectedPlayerIdx > 3)
		{
			this.selectedPlayerIdx = 1;
		}
		else if (this.selectedPlayerIdx <= 0)
		{
			this.selectedPlayerIdx = 3;
		}

		// switchingPlayer ends in viewInfoImage, which overwrites selectedPlayerIdx with the shown
		// move's actor.
		this.switchingPlayer(this.selectedPlayerIdx);
	}

	//player確定ボタン
	public void OnClickEnter()
	{
		SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.other);
		this.exeClickEnter();
	}

	//初期化
	public void Init()
	{
		this.gameObject.SetActive(true);
		MainManager.Instance.ctrlMenu().titleChange("必殺技");

		// 前回みていた選手をリロード
		int p_id = MainManager.Instance.selectPlayerId == 0 ? 1 : MainManager.Instance.selectPlayerId;

		// A stored id of 0 means no player has been viewed yet, so player 1 is shown.
		this.switchingPlayer(p_id);

		// 新規ユーザーの初回時のポップアップ決める
		// 初回起動
		if (MainManager.Instance.getPrefsInt("FIRST_POP_HISSATSU") == 0)
		{
			MessagePanelScript sc = MainManager.Instance.scrMsgP();
			sc.Init(false, false, true);
			sc.txt.text = "敵キャラを倒すと手に入る「おひねり」集めて必殺技を強化しよう！";
			// The popup appears only while the FIRST_POP_HISSATSU pref reads 0; this same key is
			// then passed to setPrefsIntOne.
			MainManager.Instance.setPrefsIntOne("FIRST_POP_HISSATSU");
		}
	}

	/// <summary>
	/// スイッチング選手情報（LRクリック時に発動）
	/// </summary>
	/// <param name="selectIdx">Select index.</param>
	private void switchingPlayer(int selectIdx)
	{
		// 選手情報を選手Idxに基づいて,所属する必殺技とその情報を入手する
		this.selectedPlayer = GameData.Instance.player[selectIdx];
        // The player is looked up by selectIdx, but the player's own id is stored; viewInfoImage
        // and exeClickEnter later index player by selectedPlayer.id.
        MainManager.Instance.selectPlayerId = this.selectedPlayer.id;
        this.ActorTitle_text.GetComponent<Text>().text = this.selectedPlayer.name;

        //コンテンツList初期化
        GameObject listCo = this.ListBox.transform.FindChildEx("Contents").gameObject;
        // Old nodes are destroyed before new ones are added; Unity's Destroy takes effect at the
        // end of the frame, so the old children still exist while this method runs.
        foreach (Transform n in listCo.transform)
		{
			GameObject.Destroy(n.gameObject);
		}

        // At least one move with IsUse set is required, because firstAttack.id is read after the
        // loop.
        GameData.SpecialAttack firstAttack = null;		//最初に表示する必殺技


        // 選手id で GameData/player/sp の　使用に基づいて必殺技の情報をもたせる
        foreach (var s in this.selectedPlayer.sp.Values)
		{
			if (!s.IsUse)
			{
				continue;//使わないものは排除
			}

			//リストのアイテムオブジェクト作成 必殺技1種につき1オブジェクトつくる
			GameObject nodeObj = MainManager.Instance.InstantiateGameObject(Resources.Load("Prefabs/SpecialAttackNode") as GameObject, listCo.transform);

			//リストのアイテムオブジェクトの内容を変える。キャラリスト内から読み込むスプライト指定
			foreach (Transform trans in nodeObj.transform)
			{
				// Children are matched by name; a child with any other name keeps what the prefab
				// gave it.
				switch (trans.name)
				{
				case "skill_name":
					trans.GetComponent<Text>().text = s.name;
					break;
				case "skill_detil":
					trans.GetComponent<Text>().text = s.explanation;
					break;
				case "skill_mp":
					// For example, costmp 5 shows "MP5消費".
					trans.GetComponent<Text>().text = "MP" + s.costmp.ToString() + "消費";
					break;
				case "skill_level":
					trans.GetComponent<Text>().text = "Lv." + s.level.ToString();
					break;
				}
				//trans.name (Transformトランスフォーム型のコンポーネント名：一つ一つの必殺技情報)
			}

			//クラスインスタンスにセッティング
			NodeData node = new NodeData();
			// NodeData keeps the move id so that the click handler can pass it back to
			// viewInfoImage.
			node.setting(s.id);

			// On click the move is shown, every node in the list is tinted white and then this
			// node red, so only the clicked node stays highlighted.
			nodeObj.GetComponent<Button>().onClick.AddListener(() =>
			{
				SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.other);
				node.selected(this.gameObject);
				foreach (Transform n in listCo.transform)
				{
					n.GetComponent<Image>().color = Color.white;
				}

				nodeObj.GetComponent<Image>().color = Color.red;
			});

			// The first usable move in the dictionary's iteration order is highlighted and shown
			// at start.
			if (firstAttack == null)
			{
				firstAttack = s;

				nodeObj.GetComponent<Image>().color = Color.red;
			}
		}

		// 初期表示は一番左の必殺技情報を表示
		this.viewInfoImage(firstAttack.id);
	}

	// 選手の必殺技情報のセッティングリストクリックでキック/レベルアップボタンの消費おひねりと必殺技の画像をセット
	public void viewInfoImage(int num)
	{
		// num is a move id within this player's sp dictionary, which is reached through
		// selectedPlayer, so switchingPlayer must have run first.
		GameData.SpecialAttack sp = GameData.Instance.player[this.selectedPlayer.id].sp[num];//押された選手の必殺技を格納
		this.selectedAttackIdx = sp.id;
		// The next left or right step starts from this actor value.
		this.selectedPlayerIdx = sp.actor;
		GameData.SpecialAttackLevel lv = (from splv in GameData.Instance.splevel.Values
										  where splv.type == sp.type
										  where splv.level == sp.level
										  select splv).FirstOrDefault();
		// Without a matching level row the pay text and image keep their previous values, although
		// the indices above have already changed; a nextMoney of 0 or less is shown as "--".
		if (lv == null)
		{
			return;
		}
		//消費おひねりを設定値にしたがってセション
		this.AttackInfo.transform.FindChildEx("pay").GetComponent<Text>().text = lv.nextMoney <= 0 ? "--" : lv.nextMoney.ToString();
        //選手の必殺技画像をセット
        this.ActorImage.GetComponent<Image>().sprite = Array.Find(this.hissatsu_sprite, delegate(Sprite sprite)
		{
			// The name is imagename + "_" + action; for example, imagename p01 with action 2
			// matches p01_2. Array.Find gives null when nothing matches, which leaves the image
			// without a sprite.
			return sprite.name.Equals(this.selectedPlayer.imagename + "_" + sp.action);  //選手の名前+選手の必殺技のヘッダ名のヒット画像したもの
		});
	}


	// 確定ボタンクリック（キック、レベルアップ）
	private void exeClickEnter()
	{
		// An index of 0 means no move has been shown yet.
		if (this.selectedPlayerIdx <= 0 || this.selectedAttackIdx <= 0)
		{
			return;
		}

		// GameDataのメンバー変数spプロパティと一致する　SpecialAttackのインスタンス　を格納する。
		GameData.SpecialAttack sp = GameData.Instance.player[this.selectedPlayer.id].sp[this.selectedAttackIdx];

		//GameDataのメンバー変数spプロパティにおいて、splevelのtypeメソッドがspメソッドと一致する　={現在のspインスタンスの一致するもののみをのみをもつSpecialAttackクラスの中身ひとまとめをインスタンス化){
		GameData.SpecialAttackLevel lv = (from splv in GameData.Instance.splevel.Values where splv.type == sp.type where splv.level == sp.level select splv).FirstOrDefault();
		// This uses the same type-and-level lookup as viewInfoImage; with no row the click does
		// nothing.
		if (lv == null)
		{
			return;
		}


		// The cost is compared with the money returned by updateReturnGameMoney called without an
		// amount. A max-level row whose nextMoney is 0 or less passes this check and is caught by
		// the next one.
		if (lv.nextMoney > GameData.Instance.updateReturnGameMoney())
		{
			var scr = MainManager.Instance.scrMsgP();
			scr.Init(false, false, true);
			scr.txt.text = "おひねりが不足しています";
			return;
		}
		// 必殺技おひねり値が０以下ならさらにレベルアップしない旨を表示する
		if (lv.nextMoney <= 0)
		{
			var scr = MainManager.Instance.scrMsgP();
			scr.Init(false, false, true);
			scr.txt.text = "最大のため、これ以上レベルを上げることはできません";
			return;
		}

		// Only the yes button gets a listener, so money is spent and the level raised only after
		// confirmation.
		var s = MainManager.Instance.scrMsgP();
		s.Init(true, true, false);
		s.txt.text = "おひねりを支払ってレベルアップさせてもよろしいですか";
		s.yes.onClick.AddListener(() =>
		{
			if (lv == null)
			{//必殺技マスタ参照===null?
				return;
			}
			// The cost is deducted by passing its negative, so a nextMoney of 300 passes -300. The
			// level then rises, the panel switches, and the save is written last.
			GameData.Instance.updateReturnGameMoney(-lv.nextMoney);
			GameData.Instance.updateSPLevel(this.selectedAttackIdx);
			MainManager.Instance.switchingPanel(-4);
			GameData.Instance.WriteSaveData();
		});
	}

	/// <summary>
	/// Holds one move id per list node. selected looks up PlayerController on the object it is
	/// given, so it must receive the object that carries this controller.
	/// </summary>
	private class NodeData
	{
		private int idx;

		public NodeData()
		{
		}

		public void setting(int n)
		{
			this.idx = n;
		}

		public void selected(GameObject parent)
		{
			parent.GetComponent<PlayerController>().viewInfoImage(this.idx);
		}
	}
}
