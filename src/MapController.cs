/*
 * Drives a two-stage selection screen. A map is picked first from a tree of map buttons, then one
 * of the player characters, and a confirmed start loads the battle panel. IsMapView decides which
 * pair of areas is shown and what the arrow buttons, OpenInfoView and the execute button do. Init
 * sets it to true and SelectedMap sets it to false. The selected map and player ids live in
 * MainManager, while map, enemy and player data and energy come from GameData. Info panels are
 * filled by finding their children by name.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Collections;
using UniRx.Async;
using UnityEngine.EventSystems;
using CyvaDex;
using UniRx.Triggers;
using UniRx;

public class MapController : MonoBehaviour
{
    /// <summary>
    /// When true, switchButtonActivate leaves the arrows as they are, and the left arrow can move
    /// past a map that is not cleared.
    /// </summary>
    bool testMove;

    [SerializeField]
    GameObject mapSelectArea;       //マップ選択エリア用ゲームオブジェクト

    [SerializeField]
    GameObject playerSelectArea;    //プレイヤー選択エリア用ゲームオブジェクト

    [SerializeField]
    GameObject mapInfotArea;        //マップ情報エリア用ゲームオブジェクト

    [SerializeField]
    GameObject playerInfoArea;      //プレイヤー情報エリア用ゲームオブジェクト
    
    [SerializeField]
    GameObject exeButton;           //ゲーム実行用ボタン

    /// <summary>
    /// Reassigned by setArrowBtn from the visible info area each time pageInit runs, so these point
    /// at different objects in map view and player view.
    /// </summary>
    GameObject btnArrowRight;       //両サイドの矢印ボタン
    GameObject btnArrowLeft;

    bool IsMapView;                 //マップが表示中かどうかフラグ

    /// <summary>
    /// Searched by the name "boss_" plus the enemy id; Array.Find gives null when no sprite
    /// matches, so the image loses its sprite.
    /// </summary>
    Sprite[] sprt_boss;

    /// <summary>
    /// Searched by the name "player_icon_" plus the player id, with the same null result on no
    /// match.
    /// </summary>
    Sprite[] sprt_player;

	private void Awake()
	{
        //リソースファイルの事前読み込み
        sprt_boss = Resources.LoadAll<Sprite>("Sprites/boss");

        sprt_player = Resources.LoadAll<Sprite>("Sprites/player_icon");
    }

    //左ボタンをクリック
    public void OnClickBtnLeft()
    {
        // The sound plays before the move is checked, so it also plays when the move is refused. A
        // held arrow plays it on every repeat.
        SingletonMonoBehaviour<SoundManager>.Instance.EffectSoundPlay(SoundManager.EffectSound.other);
        exeClickBtnLeft();
    }

    //右ボタンをクリック
    public void OnClickBtnRight()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.EffectSoundPlay(SoundManager.EffectSound.other);
        exeClickBtnRight();
    }

    //外部からの初期化
    public void Init()
    {
        // Set before exeInit so that pageInit shows the map areas and binds the arrows from the
        // map info area.
        IsMapView = true;
        gameObject.SetActive(true);
        exeInit();
    }

    //初期化
    void exeInit()
    {
        mapSelectArea.SetActive(true);
        mapInfotArea.SetActive(true);
        mapInit();
        pageInit();
        // Finds the lowest-id map that is not cleared. FirstOrDefault on an empty sequence gives a
        // default pair whose Value is null, meaning every map is cleared, so the last map id is
        // used.
        GameData.Map m = SingletonMonoBehaviour<GameData>.Instance.map.Where(pair => !pair.Value.IsClear).OrderBy(pair => pair.Value.id).FirstOrDefault().Value;
        int id = 0;
        if (m == null)
        {
            id = Define.LAST_MAP_NO;
        }
        else
        {
            // The same query again, this time taking that map's id.
            id = SingletonMonoBehaviour<GameData>.Instance.map.Where(pair => !pair.Value.IsClear).OrderBy(pair => pair.Value.id).FirstOrDefault().Value.id;
        }

        // A map selected earlier is kept only if it is the last map, or if both it and the next id
        // are cleared. Example: with 3 selected and maps 3 and 4 cleared, 3 stays; if 4 is not
        // cleared, the first uncleared map wins.
        if (SingletonMonoBehaviour<MainManager>.Instance.selectMapId > 0)
        {
            if (SingletonMonoBehaviour<MainManager>.Instance.selectMapId == Define.LAST_MAP_NO)
            {
                id = SingletonMonoBehaviour<MainManager>.Instance.selectMapId;
            }
            else
            {
                if (SingletonMonoBehaviour<GameData>.Instance.map[SingletonMonoBehaviour<MainManager>.Instance.selectMapId].IsClear &&
                    SingletonMonoBehaviour<GameData>.Instance.map[SingletonMonoBehaviour<MainManager>.Instance.selectMapId+1].IsClear)
                {
                    id = SingletonMonoBehaviour<MainManager>.Instance.selectMapId;
                }
            }
        }
        // switchButtonActivate reads MainManager.selectMapId, not the local id.
        rtnMapObj(id).GetComponent<MapObjectScript>().selectSet();
        switchButtonActivate();

        // The long-press trigger is added only when the arrow has none, so calling Init again does
        // not subscribe twice. With repeat on, holding the arrow fires the click handler over and
        // over.
        ObservableLongPointerDownTrigger observable = btnArrowLeft.GetComponent<ObservableLongPointerDownTrigger>();

        if (observable == null)
        {
            observable = btnArrowLeft.AddComponent<ObservableLongPointerDownTrigger>();
            observable.repeat = true;
            observable.OnLongPointerDownAsObservable().Subscribe(_ =>
            {
                OnClickBtnLeft();
            });
        }

        observable = btnArrowRight.GetComponent<ObservableLongPointerDownTrigger>();

        if (observable == null)
        {
            observable = btnArrowRight.AddComponent<ObservableLongPointerDownTrigger>();
            observable.repeat = true;
            observable.OnLongPointerDownAsObservable().Subscribe(_ =>
            {
                OnClickBtnRight();
            });
        }
    }

    //マップ画面の初期化
    void mapInit()
    {
        //マップオブジェクトの初期化
        for (int i = 0; i < mapSelectArea.transform.childCount; i++)
        {
            // Each child of mapSelectArea is a group and each of its children is a slot. The first
            // MapObjectScript inside a slot is initialised, then break moves on to the next slot;
            // exceptions are swallowed so a bad slot does not stop the loop.
            Transform parent = mapSelectArea.transform.GetChild(i);
            for (int j = 0; j < parent.childCount; j++)
            {
                try
                {
                    foreach(Transform child in parent.GetChild(j))
                    {
                        MapObjectScript mapObj = child.gameObject.GetComponent<MapObjectScript>();
                        if (mapObj != null)
                        {
                            mapObj.Init();
                            break;
                        }
                    }
                }
                catch (Exception) { }
            }
        }
    }

    /// <summary>
    /// The left arrow leads to the next, higher map id and is enabled only when the current map is
    /// cleared and is not the last. The right arrow leads to a lower id and is disabled at map 1.
    /// </summary>
    void switchButtonActivate()
    {
        if(testMove)
        {
            return;
        }

        int mapid = SingletonMonoBehaviour<MainManager>.Instance.selectMapId;

        if (mapid == Define.LAST_MAP_NO)
        {
            btnArrowLeft.ButtonActivateSwitchIs(false);
        }
        else
        {
            btnArrowLeft.ButtonActivateSwitchIs(SingletonMonoBehaviour<GameData>.Instance.map[mapid].IsClear);
        }

        if(mapid == 1)
        {
            btnArrowRight.ButtonActivateSwitchIs(false);
        }
        else
        {
            btnArrowRight.ButtonActivateSwitchIs(true);
        }
    }

    //各エリアの初期化
    void pageInit()
    {
        // The heading reads player selection or map selection, depending on the view.
        SingletonMonoBehaviour<MainManager>.Instance.ctrlMenu().titleChange(!IsMapView ? "プレイヤー選択" : "マップ選択");
		
        mapSelectArea.SetActive(IsMapView);
        mapInfotArea.SetActive(IsMapView);
        playerSelectArea.SetActive(!IsMapView);
        playerInfoArea.SetActive(!IsMapView);

        // Rebinds the arrow fields before callers use them; for example, SelectedMap enables them
        // right after this call.
        setArrowBtn(!IsMapView ? playerInfoArea : mapInfotArea);

        // Only in player view does the loop run, writing the selected map's name into
        // mapInfotArea's first map_name child.
        if (IsMapView)
        {
            return;
        }

        foreach (Transform child in mapInfotArea.transform)
        {
            if (child.name == "map_name")
            {
                child.GetComponent<Text>().text = SingletonMonoBehaviour<GameData>.Instance.map[SingletonMonoBehaviour<MainManager>.Instance.selectMapId].name;
                break;
            }
        }
    }

    //後ろの矢印ボタン取得
    void setArrowBtn(GameObject infoArea)
    {
        // Children with other names are ignored; if neither name is found, the field keeps its
        // previous object.
        foreach (Transform child in infoArea.transform)
        {
            if (child.name == "popup_right")
            {
                btnArrowRight = child.gameObject;
            }
            else if (child.name == "popup_left")
            {
                btnArrowLeft = child.gameObject;
            }
        }
    }

    //左ボタンクリック処理実行
    void exeClickBtnLeft()
    {
        if (IsMapView)
        {
            // Moves to map id + 1. Example: map 2 selected and cleared finds map_3, scrolls the
            // map area to it, clicks it and refreshes the arrows.
            if (SingletonMonoBehaviour<MainManager>.Instance.selectMapId == Define.LAST_MAP_NO)
            {
                return;
            }
            GameData.Map map = SingletonMonoBehaviour<GameData>.Instance.map[SingletonMonoBehaviour<MainManager>.Instance.selectMapId];
            if(!testMove && !map.IsClear)
            {
                return;
            }
            int chgId = map.id + 1;
            GameObject mapBtn = rtnMapObj(chgId);
            SingletonMonoBehaviour<MainManager>.Instance.ctrlMap().MoveMap(mapBtn.transform.position);
            mapBtn.GetComponent<MapObjectScript>().exeClick();
            switchButtonActivate();
        }
        else
        {
            // In player view, left and right rotate the players by +1 and -1.
            PlayerSelectChange(1);
        }
    }

    //右ボタンクリック処理実行
    void exeClickBtnRight()
    {
        if (IsMapView)
        {
            // Lower ids need no clear check, so the only stop is map 1.
            if(SingletonMonoBehaviour<MainManager>.Instance.selectMapId == 1)
            {
                return;
            }
            GameData.Map map = SingletonMonoBehaviour<GameData>.Instance.map[SingletonMonoBehaviour<MainManager>.Instance.selectMapId];
            int chgId = map.id - 1;
            GameObject mapBtn = rtnMapObj(chgId);
            SingletonMonoBehaviour<MainManager>.Instance.ctrlMap().MoveMap(mapBtn.transform.position);
            mapBtn.GetComponent<MapObjectScript>().exeClick();
            switchButtonActivate();
        }
        else
        {
            PlayerSelectChange(-1);
        }
    }

    /// <summary>
    /// Wraps a player index into 1..3. Example: 3 with to = +1 gives 4, which becomes 1; 1 with to
    /// = -1 gives 0, which becomes 3.
    /// </summary>
    int rtnCheckPlayerIdx(int to)
    {
        int idx = SingletonMonoBehaviour<MainManager>.Instance.selectPlayerId;
        idx += to;
        
        if (idx < 1)
        {
            idx = 3;
        }
        else if(idx > 3)
        {
            idx = 1;
        }

        return idx;
    }

    //情報ビューを表示する
    public void OpenInfoView(int num)
    {
        // An unset selection of 0 is shown as entry 1. Clearing the listeners first leaves the
        // execute button with only the handler the setting method adds, not stacked ones.
        num = num != 0 ? num : 1 ;
        exeButton.GetComponent<Button>().onClick.RemoveAllListeners();
        if (IsMapView)
        {
            // Stored in MainManager before settingMapInfo reads it back from there.
            SingletonMonoBehaviour<MainManager>.Instance.selectMapId = num;
            settingMapInfo();
        }
        else
        {
            SingletonMonoBehaviour<MainManager>.Instance.selectPlayerId = num;
            settingPlayerInfo();
        }
    }

    //データ情報の書き込み
    void settingMapInfo()
    {
        GameData.Map infoMap = SingletonMonoBehaviour<GameData>.Instance.map[SingletonMonoBehaviour<MainManager>.Instance.selectMapId];
        GameData.Enemy infoEnemy = SingletonMonoBehaviour<GameData>.Instance.enemy[infoMap.enemy];

		// Children are matched by exact name, and any other child is left unchanged. The cost
		// label means stamina minus the map's cost.
		foreach (Transform child in mapInfotArea.transform) {
			switch(child.name)
			{
                case "map_name":
                    child.GetComponent<Text>().text = infoMap.name;
                    break;
                case "gamecost":
                    child.GetComponent<Text>().text = "体力-" + infoMap.cost;
                    break;
                case "enemyName":
                    child.GetComponent<Text>().text = "名前：" + infoEnemy.name;
                    break;
                case "enemyImage":
                    child.GetComponent<Image>().sprite = Array.Find(sprt_boss, sprite => (sprite.name).Equals("boss_" + infoEnemy.id));
                    break;
                case "enemySetsumei":
                    child.GetComponent<Text>().text = infoEnemy.explanation;
                    // The hyphenation layout is redone after the text changes, only on children
                    // that carry it.
                    if (child.GetComponent<HyphenationJpn>() != null)
                    {
                        child.GetComponent<HyphenationJpn>().setText();
                    }
                    break;
            }
		}

        // The label reads fight here; a click plays the sound and then SelectedMap switches to the
        // player stage.
        exeButton.GetComponentInChildren<Text>().text = "ここで戦う";
		exeButton.GetComponent<Button>().onClick.AddListener(() =>
		{
            SingletonMonoBehaviour<SoundManager>.Instance.EffectSoundPlay(SoundManager.EffectSound.other);
			SelectedMap();
		});
    }

    void settingPlayerInfo()
    {
        GameData.Map infoMap = SingletonMonoBehaviour<GameData>.Instance.map[SingletonMonoBehaviour<MainManager>.Instance.selectMapId];
        GameData.Player infoPlayer = SingletonMonoBehaviour<GameData>.Instance.player[SingletonMonoBehaviour<MainManager>.Instance.selectPlayerId];

        foreach (Transform child in playerInfoArea.transform)
        {
            switch (child.name)
            {
                case "map_name":
                    child.GetComponent<Text>().text = infoMap.name;
                    break;
                case "playerName":
                    child.GetComponent<Text>().text = "名前：" + infoPlayer.name;
                    break;
                case "playerSetsumei":
                    child.GetComponent<Text>().text = infoPlayer.explanation;
                    if (child.GetComponent<HyphenationJpn>() != null)
                    {
                        child.GetComponent<HyphenationJpn>().setText();
                    }
                    break;
                case "player_icon":
                    child.GetComponent<Image>().sprite = Array.Find(sprt_player, sprite => (sprite.name).Equals("player_icon_" + infoPlayer.id));
                    break;
            }
        }

        exeButton.GetComponentInChildren<Text>().text = "ゲームスタート！";
        exeButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.EffectSoundPlay(SoundManager.EffectSound.other);
            MessagePanelScript msg = SingletonMonoBehaviour<MainManager>.Instance.scrMsgP();
            // Three outcomes. A zero id shows an OK-only message and points back to map selection.
            // Energy below cost shows a shortage message; for example, energy 5 and cost 8 reports
            // 8. Otherwise a yes/no confirmation appears, and its yes starts the battle. The cost
            // comes from infoMap, captured when this panel was filled.
            if(SingletonMonoBehaviour<MainManager>.Instance.selectMapId == 0 || SingletonMonoBehaviour<MainManager>.Instance.selectPlayerId == 0)
            {
                msg.Init(false, false, true);
                msg.txt.text = "情報の取得が出来ませんでした、ここで戦うへ戻ります";
                msg.ok.onClick.AddListener(() =>
                {
                    msg.OnClickOkeyBtn();
                });
            }
            else if (SingletonMonoBehaviour<GameData>.Instance.playerEnergy < infoMap.cost)
            {
                msg.Init(false, false, true);
                msg.txt.text = "必要な体力(" + infoMap.cost + ")が不足しています";
                msg.ok.onClick.AddListener(() =>
                {
                    msg.OnClickOkeyBtn();
                });
            }
            else
            {
                msg.Init(true, true, false);
                msg.txt.text = "体力" + infoMap.cost + "を消費して、バトルを開始してよろしいですか";
                msg.yes.onClick.AddListener(() =>
                {
                    msg.OnClickYesBtn();
                    // Started on this component, so it runs only while this object stays active.
                    StartCoroutine(YesBattleStart());
                });
            }
        });
    }

    /// <summary>
    /// Shows the loading display with argument 30 and waits 2 seconds of scaled time. It then calls
    /// setSpeedLow before switching to the battle panel.
    /// </summary>
    IEnumerator YesBattleStart()
    {
        StartCoroutine(SingletonMonoBehaviour<MainManager>.Instance.setNowLoading(30));
        yield return new WaitForSeconds(2);
        SingletonMonoBehaviour<GameData>.Instance.setSpeedLow();
        SingletonMonoBehaviour<MainManager>.Instance.switchingPanel(Define.BATTLE_PANEL);
    }

    //マップを選択した処理へ移行
    public void SelectedMap()
    {
        // Flipped before pageInit so the player areas show and the arrows bind to the player info
        // area. The player index falls back to 1 when no player has been chosen.
        IsMapView = false;
        pageInit();
        int idx = (SingletonMonoBehaviour<MainManager>.Instance.selectPlayerId != 0 ? SingletonMonoBehaviour<MainManager>.Instance.selectPlayerId : 1);
        SetPlayerCentral(idx);

        // Both arrows are enabled, since nothing here limits the player rotation.
        btnArrowRight.ButtonActivateSwitchIs(true);
        btnArrowLeft.ButtonActivateSwitchIs(true);
    }

    //プレイヤー選択画面で選ばれていたインデックス番号の人をセンターにする
    void SetPlayerCentral(int idx)
    {
        // The matching player goes to position 1 in white, and the rest get 2, 3, … in child
        // order, in gray. Example: idx 2 with players 1, 2, 3 gives player 1 position 2, player 2
        // position 1 and player 3 position 3. Children without PlayerObjectScript throw and are
        // skipped.
        int pos = 2; 
        //プレイヤーオブジェクトの初期化
        foreach (Transform child in playerSelectArea.transform)
        {
            try
            {
                PlayerObjectScript playerObj = child.gameObject.GetComponent<PlayerObjectScript>();
                playerObj.Init();
                //前回選択を選択した状態にする
                if (idx == playerObj.IdxNumber)
                {
                    playerObj.setPosition(1);
                    child.GetComponent<Image>().color = Color.white;
                }
                else
                {
                    playerObj.setPosition(pos);
                    child.GetComponent<Image>().color = Color.gray;
                    pos++;
                }
            }
            catch (Exception) { }
        }
        playerCheck();
    }
    
    /// <summary>
    /// チェックイメージを消す
    /// </summary>
    /// <param name="num">マップ番号</param>
    public void SelectCheckOff(int num)
    {
        // switchMapSelect gets the map object's parent slot with false, and only when the found
        // object has the expected name.
        GameObject obj = rtnMapObj(num);
        if (obj.name != "map_" + num)
        {
            return;
        }
        SingletonMonoBehaviour<MainManager>.Instance.switchMapSelect(obj.transform.parent, false);
    }

    //マップを移動させる
    public void MoveMap(Vector2 target)
    {
        // A zero vector is taken as no target and leaves the area where it is.
        if (target.x == 0 && target.y == 0)
        {
            return;
        }
        // Both branches add the negated offset, since v3.x - -x equals v3.x + x, so the area moves
        // by -target and then 80 up. Example: position (100, 50) and target (30, 20) give (70, 110).
        Vector3 v3 = mapSelectArea.transform.position;
        float x = -target.x;
        float y = -target.y;
        if (v3.x > 0)
        {
            v3.x = v3.x + x;
        }
        else
        {
            v3.x = v3.x - -x;
        }

        if (v3.y > 0)
        {
            v3.y = v3.y + y;
        }
        else
        {
            v3.y = v3.y - -y;
        }
        v3.y += 80;
        mapSelectArea.transform.position = v3;
    }

    /// <summary>
    /// Looks for a slot named "map_" plus num inside each group, then for a child with that same
    /// name inside the slot. Example: 3 finds group/map_3/map_3. If the first matching slot lacks
    /// such a child, the search moves on to the next group; null is returned when nothing matches.
    /// </summary>
    GameObject rtnMapObj(int num)
    {
        GameObject self = null;
        for (int i = 0; i < mapSelectArea.transform.childCount; i++)
        {
            Transform parent = mapSelectArea.transform.GetChild(i);
            for (int j = 0; j < parent.childCount; j++)
            {
                if (parent.GetChild(j).name == "map_" + num)
                {
                    foreach (Transform child in parent.GetChild(j))
                    {
                        if (child.name == "map_" + num)
                        {
                            return child.gameObject;
                        }
                    }
                    break;
                }
            }
        }

        return self;
    }

    //プレイヤー表示を動かす
    void PlayerSelectChange(int plus)
    {
        //プレイヤーオブジェクトの位置を動かしてチェック
        for (int i = 0; i < playerSelectArea.transform.childCount; i++)
        {
            try
            {
                // Shifts each player by plus; children without the component are skipped.
                playerSelectArea.transform.GetChild(i).GetComponent<PlayerObjectScript>().movePosition(plus);
            }
            catch (Exception) { }
        }
        playerCheck();
    }

    void playerCheck()
    {
        //プレイヤーオブジェクトのポジションチェック
        for (int i = 0; i < playerSelectArea.transform.childCount; i++)
        {
            try
            {
                // After the players move, each one runs CenterProperties, then the info view is
                // refreshed from selectPlayerId, with 0 shown as 1.
                playerSelectArea.transform.GetChild(i).GetComponent<PlayerObjectScript>().CenterProperties();
            }
            catch (Exception) { }
        }

        OpenInfoView(SingletonMonoBehaviour<MainManager>.Instance.selectPlayerId);
    }
}
