/*
 * Runs one card battle between the player and an enemy. Init loads the selected map, enemy and
 * player data, spawns two Actor objects under the camera's View child, deals the cards and opens
 * the first turn. The nested battle object, held in the static btl, keeps the turn counter, the
 * player's ordered cards and the enabled state of the two turn buttons. Pressing the turn button
 * runs turnBattleProc, which plays enemy cards and then player cards in index-matched pairs
 * through turnBattleAction. When a side's HP reaches zero, the finish overlay fades in, ShowResult
 * applies rewards and the game is saved.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

public class BattleController : MonoBehaviour {
	private GameData.Enemy currentEnemy;
	private GameData.Player currentPlayer;
	[SerializeField]private GameObject outerBackGroundImage;
	[SerializeField]private GameObject enemyCardArea;
	[SerializeField]private GameObject playerCardArea;
	public　GameObject statusArea;
	[SerializeField]private GameObject specialCardArea;
	[SerializeField]private GameObject specialAttackArea;
	[SerializeField]private GameObject resultArea;
	[SerializeField]private GameObject nowloading;
	[SerializeField]private GameObject buttons;
	
	/// <summary>
	/// Replaced by Init at the start of each battle and set to null when a retire is confirmed; the
	/// tutorial check reads the static actors alongside it.
	/// </summary>
	public static battle btl;
	/// <summary>
	/// Per-battle turn state and the two button references that the IsDoing setter keeps in sync
	/// with it.
	/// </summary>
	public class battle {
		private GameObject button_turn_start;
		private GameObject button_okunote;
		private bool doing;
		public int SelectedSpecialCardNo;
		public int turn;
		
		public List<GameObject> orderList;
		public List<int> usedSPcard;
		public Sprite[] sprite_card;
		public bool endLast;
		/// <summary>
		/// Loads every sprite under Sprites/card once per battle, so card visuals come from this
		/// array rather than from individual loads.
		/// </summary>
		public battle(){
			sprite_card =  Resources.LoadAll<Sprite>("Sprites/card");
			IsDoing = false;
			SelectedSpecialCardNo = 0;
			turn = 0;
			orderList = new List<GameObject>();
			usedSPcard = new List<int>();
		}
		/// <summary>
		/// True while the turn is open for card input. The setter mirrors the value onto the start
		/// button. The okunote button is only touched while the player holds at least one special
		/// card, and it stays disabled once a special card number above zero is selected.
		/// </summary>
		public bool IsDoing {
			get {
				return doing;
			}
			set {
				button_turn_start.ButtonActivateSwitchIs(value);
				var hasSpecialCard = GameData.Instance.specialcard.Any(pair => pair.Value.IsHas == true);
				if (hasSpecialCard) {//特殊カード残数あり
					if (SelectedSpecialCardNo > 0) {
						button_okunote.ButtonActivateSwitchIs(false);
					} else {
						button_okunote.ButtonActivateSwitchIs(value);
					}
				}
				doing = value;
			}
		}
		/// <summary>
		/// Binds the buttons by matching direct children of obj by name and ignores any other
		/// child. It must run before IsDoing is first assigned from turnstart, because the setter
		/// uses both references; Init keeps that order.
		/// </summary>
		public void ButtonSet(GameObject obj){
			foreach (Transform rootObj in obj.transform){
				switch (rootObj.name) {
				case "battle_okunote":
					button_okunote = rootObj.gameObject;
					button_okunote.ButtonActivateSwitchIs(false);
					break;
				case "battle_start":
					button_turn_start = rootObj.gameObject;
					break;
				}
			}
		}
		
		/// <summary>
		/// The first call makes turn 1. IsDoing is assigned before SelectedSpecialCardNo is
		/// cleared, so the setter still sees the previous turn's selection. The order list starts
		/// empty, which keeps the start button inert until cards are added.
		/// </summary>
		public void turnstart(){
			turn++;
			IsDoing = true;
			SelectedSpecialCardNo = 0;
			orderList = new List<GameObject>();
		}
		
		public void okunote_button_off(){
			button_okunote.ButtonActivateSwitchIs(false);
		}

		/// <summary>
		/// トリガーをチェックしてパターンを変更する
		/// </summary>
		/// <returns>cons</returns>
		/// <param name="cons">Cons.</param>
		public string triggerCheckTutorial(string cons=""){
			if (!GameData.Instance.IsNeed_BtlTutorial) {
				return string.Empty;
			}
			if (BattleTutorialScript.btl_tutorial == null) {
				return string.Empty;
			}
			var bt = BattleTutorialScript.btl_tutorial;
			int ptn = bt.rtnTutorialPattern();

			string rtnCons = string.Empty;
			var sp = GameData.Instance.player[MainManager.Instance.selectPlayerId].sp.Values.FirstOrDefault();
			int costmp = sp.costmp;
			switch (cons) {
			case "":
				if (BattleController.p_actor.mp.val >= costmp) {
					rtnCons = "bikkurimaaku";
				} else {
					rtnCons = "saisyo";
				}
				break;
			case "sentoukaishi":
				bt.allDeActive();
				break;
			case "hissatsu":
				if (ptn < 8) {
					bt.setNextPattern();
				}
				break;
			case "sentouOwari":
				// If either side is down while the pattern is below 8, exceptionNonPattern runs
				// and the break skips the advance below. The HP clause of the next condition can
				// therefore only fire once the pattern is 8 or higher.
				if(ptn < 8){//戦い終わりに対しての特殊処理
					if((BattleController.p_actor.hp.val <= 0 || BattleController.e_actor.hp.val <= 0)){
						bt.exceptionNonPattern();
						break;
					}
				}
				if(ptn < 8 && BattleController.p_actor.mp.val >= costmp
				   || (BattleController.p_actor.hp.val <= 0 || BattleController.e_actor.hp.val <= 0)){//プレイヤーが必殺技を撃てるMP持っていれば発動。
					bt.setNextPattern();//チュートリアル：オクノート解説
				}
				break;
			}

			return rtnCons;
		}
	}
	
	public static Actor e_actor;
	public static Actor p_actor;
	
	
	public void OnClickRetireBtn(){
		SingletonMonoBehaviour<SoundManager>.Instance.EffectSoundPlay(SoundManager.EffectSound.other);
		exeOnClickRetireBtn();
	}
	public void OnClickBattleTurnStart(){
		SingletonMonoBehaviour<SoundManager>.Instance.EffectSoundPlay(SoundManager.EffectSound.exe);
		exeOnClickBattleTurnStart();
	}
	
	public void OnClickBattleFinish(GameObject obj){
		// endLast blocks repeated clicks from starting a second fade. Only a new battle object
		// created by Init resets it.
		if (btl.endLast) {return;}
		btl.endLast = true;
		SingletonMonoBehaviour<SoundManager>.Instance.EffectSoundPlay(SoundManager.EffectSound.exe);
		StartCoroutine(whiteOut(obj));
	}
	/// <summary>
	/// Any exception during setup hides the loading display, returns to the map panel and logs the
	/// message, so a battle never half-starts.
	/// </summary>
	public void Init(){
		try{
			if (GameData.Instance.IsNeed_BtlTutorial) {
				Instantiate(Resources.Load("Prefabs/CanvasTutorial"));
			}
			specialCardArea.SetActive(false);
			specialAttackArea.SetActive(false);
			resultArea.SetActive(false);
			currentEnemy = GameData.Instance.enemy[GameData.Instance.map[MainManager.Instance.selectMapId].enemy];
			currentEnemy.map = GameData.Instance.map[MainManager.Instance.selectMapId];
			currentPlayer = GameData.Instance.player[MainManager.Instance.selectPlayerId];
	
			btl = new battle();
			btl.ButtonSet(buttons);
			
			outerBackGroundImage.SetActiveEx(true);
			// The background sprite path is built from the map's bg value.
			outerBackGroundImage.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/bg/bg_" + currentEnemy.map.bg);
			var camera = Camera.main.transform.FindChild("View").gameObject;
			// Each actor prefab is loaded from an imagename + "_Control" path, placed under the
			// camera's View child and given a fresh Actor component.
			e_actor = MainManager.Instance.InstantiateGameObject(Resources.Load("SSEnemies/" + GameData.Instance.enemy[currentEnemy.id].imagename + "_Control") as GameObject,camera.transform).AddComponent<Actor>();
			p_actor = MainManager.Instance.InstantiateGameObject(Resources.Load("SSPlayers/" + GameData.Instance.player[currentPlayer.id].imagename + "_Control") as GameObject,camera.transform).AddComponent<Actor>();
			e_actor.Init(currentEnemy.id,currentEnemy.level,currentEnemy.max_hp,currentEnemy.max_mp,"e");
			// The player's maximum HP and MP come from the level table entry for the current
			// player level; the enemy uses its own max values.
			p_actor.Init(currentPlayer.id,GameData.Instance.playerLevel,GameData.Instance.level[GameData.Instance.playerLevel].hp,GameData.Instance.level[GameData.Instance.playerLevel].mp,"p");
			
			settingCard("e",true);
			settingCard("p",true);
			btl.turnstart();
			//残留してるものがあれば削除しておく
			var contents = specialAttackArea.transform.FindChild("Contents").gameObject;
			if(contents){
				foreach(Transform child in contents.transform){
					Destroy(child.gameObject);
				}
			}
			StartCoroutine(stopLoading());
		}catch(Exception e){
			nowloading.SetActive(false);
			StartCoroutine(MainManager.Instance.stopNowLoading(0));
			MainManager.Instance.switchingPanel(Define.MAP____PANEL);
			string.Concat("BattleStartError--",e.Message).Log();
		}
	}
	/// <summary>
	/// Keeps the loading display for 3 seconds before hiding it and showing the start status.
	/// </summary>
	IEnumerator stopLoading(){
		yield return new WaitForSeconds(3);
		StartCoroutine(MainManager.Instance.stopNowLoading(0));
		(statusArea.transform.FindChildEx("start").gameObject).SetActiveEx(true);
	}
	/// <summary>
	/// Raises the Image alpha by 0.1 ten times, 0.05 s apart, taking about half a second to go from
	/// 0 to 1.0. ShowResult runs once the overlay is opaque; then the alpha is reset to 0 and the
	/// overlay's parent is hidden.
	/// </summary>
	private IEnumerator whiteOut(GameObject obj){
		Color color = obj.GetComponent<Image>().color;
		for(int n=9;n>=0;n--){
			color = obj.GetComponent<Image>().color;
			color.a += 0.1f;
			obj.GetComponent<Image>().color = color;
			yield return new WaitForSeconds(0.05f);
		}
		ShowResult();
		color.a = 0f;
		obj.GetComponent<Image>().color = color;
		obj.transform.parent.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Re-initialises every player card, not just the selected ones.
	/// </summary>
	public void card_reset(){
		settingCard("p",true);
	}

	/// <summary>
	/// Forwards val to each card under the player area.
	/// </summary>
	public void card_num_change(int val){
		var playerChild = playerCardArea.transform;
		int max = playerChild.childCount;
		for (int i = 0; i < max; i++) {
			playerChild.GetChild(i).GetComponent<BattleCardScript>().changeNumber(val);
		}
	}
	/// <summary>
	/// チュートリアル・オクノート用のカード変更処理
	/// </summary>
	/// <param name="val">Value.</param>
	public void OkunoteCardPatternChange(int val){
		var playerChild = playerCardArea.transform;
		int max = playerChild.childCount;
		for (int i = 0; i < max; i++) {
			playerChild.GetChild(i).GetComponent<BattleCardScript>().changePattern(val);
		}
	}
	public void btnOKtoMenu(GameObject obj){
		obj.SetActive(false);
		MainManager.Instance.switchingPanel(Define.MENU___PANEL);//メニューに戻る
	}
	/// <summary>
	/// Both actor animations are paused while the prompt is open. Yes clears btl, returns to the
	/// map, charges the map's energy cost and saves. No only resumes the animations.
	/// </summary>
	private void exeOnClickRetireBtn(){
		MessagePanelScript msg;
		msg = MainManager.Instance.scrMsgP();
		msg.Init(true,true,false);
		msg.txt.text = "リタイアします。よろしいですか？\n※体力は戻りません";
		e_actor.ssroot.AnimationPause(true);
		p_actor.ssroot.AnimationPause(true);
		msg.yes.onClick.AddListener(() => { 
			btl = null;
			MainManager.Instance.switchingPanel(Define.MAP____PANEL);
			
			int cost = GameData.Instance.map[this.currentEnemy.map.id].cost;
			GameData.Instance.updateEnergy(-cost);
			GameData.Instance.WriteSaveData("体力消費-リタイア-");
			return ;
		});
		msg.no.onClick.AddListener(()=> {
			e_actor.ssroot.AnimationPause(false);
			p_actor.ssroot.AnimationPause(false);
			return ;
		});
	}
	/// <summary>
	/// カード並び変え
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="all">If set to <c>true</c> all.</param>
	private void settingCard(string target,bool all=false){
		Transform area;
		if(target == "e"){
			area = enemyCardArea.transform;
 		}else{
			area = playerCardArea.transform;
 		}
		int max = area.childCount;
		if(!all){
			var lst = new List<GameObject>();
			//非選択カードを優先
			foreach(Transform cld in area){
				if(!cld.GetComponent<BattleCardScript>().IsSelected){
					lst.Add(cld.gameObject);				
				}
			}
			//選択カードを後に入れる
			foreach(Transform cld in area){
				if(cld.GetComponent<BattleCardScript>().IsSelected){
					lst.Add(cld.gameObject);				
				}
			}
			for(int n=0;n<lst.Count;n++){
				lst[n].transform.SetParent(area);
			}
		}

		// max was read before reordering; the child count does not change, so the indexes stay
		// valid.
		for (int i = 0; i < max; i++) {
			var scr = area.GetChild(i).GetComponent<BattleCardScript>();
			if (all || scr.IsSelected){
				scr.Init();
				var image = scr.transform.FindChild("Image");
				if (target == "e") {//エネミー側なら数字を見えなくする
					foreach (Transform childs in image) {
						childs.gameObject.SetActive(false);
					}									
				}
			}
		}
	}

	/// <summary>
	/// The map's energy cost is charged whether the battle is won or lost. A win means the enemy's
	/// HP is at or below zero.
	/// </summary>
	private void ShowResult(){
		int cost = SingletonMonoBehaviour<GameData>.Instance.map[this.currentEnemy.map.id].cost;
		SingletonMonoBehaviour<GameData>.Instance.updateEnergy(-cost);

		BattleResultScript scr = resultArea.GetComponent<BattleResultScript>();
		bool win = (e_actor.hp.val > 0) ? false : true;

		int mag = 1;
		// Before this fixed cutoff time, winning money is doubled.
		if (DateTime.Now <= new DateTime(2015, 08, 31, 23, 59, 59)) {
			mag = 2;
		}
		int money = (win) ? currentEnemy.drop_money * mag : 0;
		SingletonMonoBehaviour<GameData>.Instance.updateReturnGameMoney(money);
		
		//初クリアならフレームポイント大量ゲット
		int point = (currentEnemy.map.IsClear || !win) ? 0 : 1;
		if (0 < point) {
			SingletonMonoBehaviour<Client>.Instance.setRealmoneyUpdate(point, exeBattleResultSuccess, "BattleResultPresent" + "-" + currentEnemy.map.id);
		}
		
		// The result screen receives level and exp before ExpCalculation adds this battle's exp,
		// so it can show the before values.
		scr.SetData(win,SingletonMonoBehaviour<GameData>.Instance.playerLevel,SingletonMonoBehaviour<GameData>.Instance.playerExp);
		//勝利時の経験値取得
		int exp = (win) ? currentEnemy.drop_exp : 0;

		SingletonMonoBehaviour<GameData>.Instance.ExpCalculation(exp);
		//勝利時のアイテム判定
		int item_get = (win && UnityEngine.Random.Range(0,100) < (currentEnemy.drop * 100))  ? SingletonMonoBehaviour<GameData>.Instance.updateGetItem(currentEnemy.drop_item) : 0;
		List<int> getSpecialCard = new List<int>();
		if (0 < item_get) {
			getSpecialCard = checkOkunoteCard();
		}

		if (win) {
			SingletonMonoBehaviour<GameData>.Instance.updateClearMap(currentEnemy.map.id);
		}
		SingletonMonoBehaviour<GameData>.Instance.WriteSaveData("戦闘終了 + 体力消費");

		resultArea.SetActive(true);
		scr.show(money,exp,item_get,point,getSpecialCard);
	}
	
	/// <summary>
	/// Refreshes user status only when the server's status field is "OK".
	/// </summary>
	private void exeBattleResultSuccess(System.Collections.IDictionary responsse){
		if ((string)responsse["status"] == "OK") {
			MainManager.Instance.resetUserStatus();
		}
	}
	
	/// <summary>
	/// BattleResult取得時、オクノート判定
	/// </summary>
	/// <returns>The okunote card.</returns>
	private List<int> checkOkunoteCard(){
		var rtn = new List<int>();
		var cards = GameData.Instance.specialcard.Values.Where(card => !card.IsHas).ToList();

		foreach (var card in cards){
			var isNeed = false;
			if(card.rewa_grp1 != 0){
				isNeed = checkGroup(card.rewa_grp1);
			}
			if(card.rewa_grp2 != 0){
				isNeed &= checkGroup(card.rewa_grp2);
			}
			if(card.rewa_grp3 != 0){
				isNeed &= checkGroup(card.rewa_grp3);
			}
			if(isNeed){
				SingletonMonoBehaviour<GameData>.Instance.updateGetSpecialCard(card.id);
				rtn.Add(card.id);
			}
		}
		return rtn;
	}
	/// <summary>
	/// True only when every map in the area group has its collection item held. A group with no
	/// maps returns true. collectionitem is indexed by map id.
	/// </summary>
	private bool checkGroup(int areaGroup){
		var mapIds = GameData.Instance.map.Where(pair => pair.Value.area_grp == areaGroup).Select(pair => pair.Key).ToList();
		foreach (var mapId in mapIds) {
			if (!GameData.Instance.collectionitem[mapId].IsHas) {
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Ignored unless input is open and at least one card has been ordered. The enemy list takes
	/// the first orderList.Count enemy cards by sibling order, so cards pair up by index.
	/// </summary>
	private void exeOnClickBattleTurnStart(){
		if(btl.IsDoing == false){return ;}
		if(!btl.orderList.Any()){return ;}
		
		btl.triggerCheckTutorial("sentoukaishi");
		btl.IsDoing = false;
		
		var childList = new List<GameObject>();
		int n;
		for(n=0;n<btl.orderList.Count;n++){
			childList.Add(enemyCardArea.transform.GetChild(n).gameObject);
		}
		GameObject obj = statusArea.transform.FindChildEx("turn").gameObject;
		obj.SetActive(true);
		obj.transform.FindChildEx("turn_telop").GetComponent<Text>().text = btl.turn + "ターン目";
		
		StartCoroutine(turnBattleProc(btl.orderList,childList));
	}
	/// <summary>
	/// Resets turnDelay to 0 before each action; turnBattleAction may then set a fixed delay.
	/// </summary>
	private Actor FlgInit(Actor act){
		act.AnimeFinishFlg = false;
		turnDelay = 0;
		return act;
	}
	
	/// <summary>
	/// A turnDelay of 0 means wait until ActionActor reports its animation finished; a nonzero
	/// value means a fixed wait with no flag check.
	/// </summary>
	private float turnDelay;
	private Actor ActionActor;
	
	/// <summary>
	/// Levels are recomputed for every card first. Each enemy card is revealed and played against
	/// the player card at the same index, then each player card against the matching enemy card.
	/// Either loop stops as soon as a side's HP reaches zero. The tutorial end check runs whether
	/// or not the battle ended.
	/// </summary>
	private IEnumerator turnBattleProc(List<GameObject> ply,List<GameObject> ene) {
		foreach (var obj in ply){
			var scrPly = obj.GetComponent<BattleCardScript>();
			
			if(scrPly.owner == "p"){//レベルを再計算
				scrPly.calcLevel = p_actor.level + p_actor.plus();
			}else{
				scrPly.calcLevel = e_actor.level + e_actor.plus();
			}
		}
		foreach (var obj in ene){
			var scrEne = obj.GetComponent<BattleCardScript>();
			if(scrEne.owner == "p"){//レベルを再計算
				scrEne.calcLevel = p_actor.level + p_actor.plus();
			}else{
				scrEne.calcLevel = e_actor.level + e_actor.plus();
			}
		}
		foreach (var eObj in ene) {
			if(e_actor.hp.val <= 0 || p_actor.hp.val <= 0){ break; }
			ActionActor = FlgInit(e_actor);
			eObj.GetComponent<BattleCardScript>().switchView();
			turnBattleAction(eObj,ply[ene.IndexOf(eObj)]);

			yield return new WaitForSeconds (turnDelay);
			while(turnDelay == 0f && !ActionActor.AnimeFinishFlg){ yield return null; }
		}
		// Enemy id 5 gets an extra 2-second pause between the phases.
		if(this.currentEnemy.id == 5){
			yield return new WaitForSeconds (2f);
		}
		foreach (var pObj in ply) {
			if(e_actor.hp.val <= 0 || p_actor.hp.val <= 0){ break; }
			ActionActor = FlgInit(p_actor);
			turnBattleAction(pObj,ene[ply.IndexOf(pObj)]);
			yield return new WaitForSeconds (turnDelay);
			while(turnDelay == 0f && !ActionActor.AnimeFinishFlg){ yield return null; }
		}
		// Turn effects are resolved before the end check, so they can decide the outcome.
		e_actor.efectCheck();
		p_actor.efectCheck();
		bool end = e_actor.hp.val <= 0 || p_actor.hp.val <= 0;
		statusArea.transform.FindChildEx("finish").gameObject.SetActive(end);
		// Only a continuing battle re-deals the selected cards and opens the next turn; otherwise
		// the finish status stays visible.
		if(!end){
			settingCard("e");
			settingCard("p");
			btl.turnstart();
		}
		btl.triggerCheckTutorial("sentouOwari");
	}
	/// <summary>
	/// Resolves one card against its opposing card. Damage is divided by gLevel, which is 1 unless
	/// the defender played card 2. For example, attack level 5 with LeftTopNum 6 gives 30; a
	/// guarding defender at level 4 with LeftTopNum 3 gives gLevel 4 + 3/2 = 5, so 6 damage.
	/// </summary>
	private void turnBattleAction(GameObject attacker,GameObject defender){
		var atk = attacker.GetComponent<BattleCardScript>();
		var dfe = defender.GetComponent<BattleCardScript>();
		if(atk.owner == "p"){//レベルを再計算
			atk.calcLevel = p_actor.level + p_actor.plus();
			dfe.calcLevel = e_actor.level + e_actor.plus();
		}else{
			atk.calcLevel = e_actor.level + e_actor.plus();
			dfe.calcLevel = p_actor.level + p_actor.plus();
		}
		Actor atkActor = (atk.owner == "p") ? p_actor : e_actor;
		Actor dfeActor = (dfe.owner == "p") ? p_actor : e_actor;
		atkActor.turn_efect_ini();
		dfeActor.turn_efect_ini();
		// Both positions are reset before applying the z offsets, so offsets never accumulate
		// across actions.
		atkActor.ssroot.transform.parent.localPosition = Vector3.zero;
		dfeActor.ssroot.transform.parent.localPosition = Vector3.zero;
		atkActor.ssroot.transform.parent.Translate (0, 0, -1);
		dfeActor.ssroot.transform.parent.Translate (0, 0, 1);

		int gLevel = 1;//ガードした場合
		// Double-attack and shield flags are cleared each action so the previous action's state
		// does not carry over.
		dfeActor.dbl_attack_flg = false;
		dfeActor.shield_flg = false;
		atkActor.dbl_attack_flg = false;
		atkActor.shield_flg = false;

		if(dfe.CardNumber == 2){//ガード
			gLevel = dfe.calcLevel + (dfe.LeftTopNum / 2);
			dfeActor.shield_flg = true;
		}
		int damage = 0;
		
		// Level logging runs only for player attacks.
		if(atk.owner == "p"){//プレイヤー側でデバッグ表示
			("攻撃側レベル" + atk.calcLevel).Log();
			("防御側レベル" + dfe.calcLevel).Log();
		}
		switch(atk.CardNumber){
			case 1://通常攻撃
				damage = atk.calcLevel * atk.LeftTopNum;
				damage = damage / gLevel;
				dfeActor.HitDamage(damage,true);
				atkActor.AnimationChange(3,0,1);
			break;
			case 4://強攻撃[二刀流］
				// The 0.75 product is truncated: 5 × 6 × 0.75 = 22.5 becomes 22 before the guard
				// division.
				damage = (int)(atk.calcLevel * atk.LeftTopNum * 0.75);
				damage = damage / gLevel;
				atkActor.dbl_attack_flg = true;
				dfeActor.HitDamage(damage,true);
				atkActor.AnimationChange(3,0,2);
			break;
			case 2://スキップ
				turnDelay = 0.1f;
			break;
			case 3://うまぼうおき
				// damage is stored negative and negated again for refresh, so level 5 with
				// LeftTopNum 6 restores 60 HP to the attacker.
				damage = -1 * (atk.calcLevel * atk.LeftTopNum * 2);
				atkActor.hp.refresh(-damage);
				turnDelay = 2f;
				atkActor.EffectPlaySet(1);
			break;
			case 5://特殊攻撃
				GameData.SpecialAttack attackInfo = null;
				if (atk.owner == "p") {
					attackInfo = currentPlayer.sp[atk.spIdx];
				}else if(atk.owner == "e") {
					// The enemy always uses the first entry of its sp collection, whatever spIdx
					// the card held.
					atk.spIdx = currentEnemy.sp.ElementAt(0).Key;
					attackInfo = currentEnemy.sp[atk.spIdx];

				}
				int costmp = attackInfo.costmp;
				if(costmp > atkActor.mp.val || attackInfo == null){//特殊行動を使えない場合

					// Insufficient MP skips the attack without spending MP and shows the MP prefab
					// for a 0.5-second wait.
					turnDelay = 0.5f;
					MainManager.Instance.InstantiateGameObject(Resources.Load("Prefabs/MP") as GameObject ,this.transform);
					break;
				}
				string skillObjStr = (atk.owner == "p") ? "skill_player_telop" : "skill_enemy_telop";
				GameObject obj = statusArea.transform.FindChildEx(skillObjStr).gameObject;
				obj.SetActive(true);
				obj.GetComponent<Text>().text = attackInfo.name;
				if(attackInfo.turn > 0){//持続系攻撃
					// Lasting effects add the level-based turn and value bonuses to the base turn
					// and value.
					atkActor.efectSet(attackInfo.type,attackInfo.turn + attackInfo.levelTurn,attackInfo.valu + attackInfo.levelVal);
				}else{
					if(attackInfo.type == "atk"){//1連系クリティカル
						float multi = attackInfo.valu + attackInfo.levelVal;
						// This damage uses LeftTopNum and the multiplier only, without the
						// attacker's level.
						damage = (int)(atk.LeftTopNum * multi);
						damage = damage / gLevel;
					}else if(attackInfo.type == "def"){//チャージ
						atkActor.EffectPlaySet(0);
						atkActor.turnefectSet(attackInfo.type,attackInfo.valu + attackInfo.levelVal);
					}else if(attackInfo.type == "refHP"){//回復
						atkActor.EffectPlaySet(1);
						atkActor.hp.refreshPer(attackInfo.valu + attackInfo.levelVal);	
					}else if(attackInfo.type == "refMP"){//MP回復
						atkActor.EffectPlaySet(2);
						atkActor.mp.refreshPer(attackInfo.valu + attackInfo.levelVal);	
					}else if(attackInfo.type == "levelplus"){//レベルプラス
						atkActor.EffectPlaySet(3);
					}
				}
				// Types other than "atk" leave damage at 0, yet HitDamage is still called,
				// unguarded, with that value.
				dfeActor.HitDamage(damage,false);
				
				atkActor.mp.damage(costmp);
				atkActor.AnimationChange(attackInfo.action,0,1);
			break;
		}

	}
}
