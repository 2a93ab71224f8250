/*
 * Loads the game's fixed tables from XML text assets under Resources/Xml, reads the player's save
 * through a JSONs component, and exposes both from one singleton that other code reads and
 * updates. Awake fills the dictionaries in a fixed order because later loaders read earlier
 * results. SaveGame's constructor needs level, LoadPlayer needs splevel and the save, and the
 * card, map and item loaders read ownership from the save. Update methods change the in-memory
 * save and the matching dictionary entries together. Only WriteSaveData persists them; some
 * updates call it and others leave it to the caller. LoadPlayer rebuilds player and
 * playerHissatsuAll from XML plus the save, so level changes rerun it.
 */
using UnityEngine;
using System.Linq;
using System.Xml.Linq;
using System.Xml;
using System;
using System.Collections.Generic;

public class GameData : SingletonMonoBehaviour<GameData> {

	//シリアライズ用ファイル名
	private const string SavefName = "origindata";
	/// <summary>
	/// When false, WriteSaveData neither logs nor writes, so every change stays in memory only.
	/// </summary>
	private bool IsSave = true;
	/// <summary>
	/// When true, every special attack's costmp and every map's cost load as 2 instead of the XML
	/// value; LoadPlayer still scales the player costmp by level afterwards.
	/// </summary>
	private bool IsTestCheck;

	// playerデータ
	public Dictionary<int, Player> player;
	// enemyデータ
	//--------------------------------------
	public Dictionary<int, Enemy> enemy;
	// levelデータ
	//--------------------------------------
	public Dictionary<int, LevelStatus> level;
	// splevelデータ
	//--------------------------------------
	public Dictionary<int, SpecialAttackLevel> splevel;
	// cardデータ
	//--------------------------------------
	public Dictionary<int, CardType> card;
	// mapデータ
	//--------------------------------------
	public Dictionary<int, Map> map;
	// specialカードデータ
	//--------------------------------------
	public Dictionary<int, SpecialCard> specialcard;
	// item
	//--------------------------------------
	public Dictionary<int, CollectionItem> collectionitem;
	// 必殺技
	//--------------------------------------
	public Dictionary<int, SpecialAttack> playerHissatsuAll;

	// セーブデータ
	//--------------------------------------
	SaveData user;
	/// <summary>
	/// Stays -1 unless ReadSaveData finds an existing save, then becomes 1; at 1 the userid and
	/// username setters ignore writes.
	/// </summary>
	public int user_status = -1;

	/// <summary>
	/// Ids of player special attacks whose current level row has nextMoney 0.
	/// rtnGetHissatsuId_Player skips them and stops once this holds as many entries as
	/// playerHissatsuAll. Entries are only ever added here.
	/// </summary>
	private List<int> NonUse = new List<int>();

	/// <summary>
	/// True until map id 1 is marked clear; reading it needs map loaded and containing id 1.
	/// </summary>
	public bool IsNeed_BtlTutorial {
		get {
			if (map[1].IsClear) {
				return false;
			} else {
				return true;
			}
		}
	}
	
	// 初期化
	void Awake() {

		//シングルトン
		if (SingletonMonoBehaviour<GameData>.Instance != this) { 
			Destroy(this); 
		}
		// Order matters: level comes first because a fresh SaveData builds a SaveGame whose
		// constructor reads level[1].energy. splevel must precede LoadPlayer, and user must
		// precede every loader that reads ownership from the save.
		level = LoadLevelStatus();
		splevel = LoadSpecialAttackLevel();
		user = ReadSaveData();
		specialcard = LoadSpecialCard();
		map = LoadMap();
		enemy = LoadEnemy();
		// LoadPlayer reads playerLevel through the singleton Instance, so user must already be
		// set.
		player = LoadPlayer();
		card = LoadAllCardsDic();
		collectionitem = LoadCollectionItem();
	}

	// フィールド用
	//--------------------------
	private Dictionary<int, CardType> LoadAllCardsDic() {
		// Builds a fixed table of five field cards; keys 1 to 5 line up with the NormalCard enum
		// values.
		var t = new Dictionary<int, CardType>();
		int id = 1;
		t.Add(id, new CardType(){no = id, name = "攻", type = "atk"});
		id = 2;
		t.Add(id, new CardType(){no = id, name = "防", type = "def"});
		id = 3;
		t.Add(id, new CardType(){no = id, name = "治", type = "ref"});
		id = 4;
		t.Add(id, new CardType(){no = id, name = "連", type = "dbl"});
		id = 5;
		t.Add(id, new CardType(){no = id, name = "必", type = "sp"});
		return t;
	}
	
	/// <summary>
	/// A card's IsHas is true when the save's spcard list holds its id; duplicate ids in the XML
	/// make ToDictionary throw.
	/// </summary>
	private Dictionary<int, SpecialCard> LoadSpecialCard() {
		
		TextAsset textasset = (TextAsset)Resources.Load("Xml/SpecialCard");
		XDocument xml = XDocument.Parse(textasset.text);
		
		var query = from x in xml.Root.Elements()
			select new SpecialCard(){
			id      = (int)x.Element("id"),
			type    = x.Element("type").Value,
			name    = x.Element("name").Value,
			explanation = x.Element("explanation").Value,
			valu    = (int)x.Element("valu"),
			turn    = (int)x.Element("turn"),
			rewa_grp1    = (int)x.Element("reward_grp1"),
			rewa_grp2    = (int)x.Element("reward_grp2"),
			rewa_grp3    = (int)x.Element("reward_grp3"),
			IsHas    = user.spcard.Any(saved => saved.id == (int)x.Element("id"))
		};

		return query.ToDictionary(entry => entry.id);
	}


	/// <summary>
	/// Builds the players and, on the way, replaces playerHissatsuAll with freshly parsed attacks.
	/// Each player's sp holds the same SpecialAttack objects as playerHissatsuAll, so a change
	/// through either dictionary shows in the other.
	/// </summary>
	private Dictionary<int, Player> LoadPlayer() {

		TextAsset textasset = (TextAsset)Resources.Load("Xml/player");
		XDocument xml = XDocument.Parse(textasset.text);
		
		var allSP = LoadSpecialAttack("SpecialAttack");

		playerHissatsuAll = allSP;

		// Attacks the save holds at level 1 or more take levelVal and levelTurn from the splevel
		// row with the same type and level; level-0 attacks keep 0.
		foreach(var item in allSP) {
			if (item.Value.level > 0) {

				allSP[item.Key].levelVal =
					splevel.Where(pair => pair.Value.type == item.Value.type)
						.Where(pair => pair.Value.level == item.Value.level)
							.FirstOrDefault().Value.val;

				allSP[item.Key].levelTurn =
					splevel.Where(pair => pair.Value.type == item.Value.type)
						.Where(pair => pair.Value.level == item.Value.level)
							.FirstOrDefault().Value.turn;
			}
			// costmp is scaled by playerLevel * 0.5 and truncated: XML 10 gives 5 at level 1 and
			// 15 at level 3. LoadSpecialAttack parses the XML again on every call, so rerunning
			// LoadPlayer does not compound the scaling.
			allSP[item.Key].costmp = (int)(allSP[item.Key].costmp * (SingletonMonoBehaviour<GameData>.Instance.playerLevel * 0.5));
		}
		
		var query = from x in xml.Root.Elements()
			select new Player(){
			id      = (int)x.Element("id"),
			name    = x.Element("name").Value,
			imagename    = x.Element("imagename").Value,
			explanation    = x.Element("explanation").Value,
			sp = allSP.Values.Where(sp => sp.actor == (int)x.Element("id")).ToDictionary(sp => sp.id),
			IsUse = user.player.Any(saved => saved.id == (int)x.Element("id"))
		};
		
		return query.ToDictionary(entry => entry.id);
	}
	
	/// <summary>
	/// Shared by the player and enemy loaders; fn names the XML asset. IsUse and level come from
	/// the save's specialattack list matched by id, with level 0 when absent. LoadEnemy overwrites
	/// level afterwards.
	/// </summary>
	private Dictionary<int, SpecialAttack> LoadSpecialAttack(string fn) {
		
		TextAsset textasset = (TextAsset)Resources.Load("Xml/"+fn);
		XDocument xml = XDocument.Parse(textasset.text);
		
		var query = from x in xml.Root.Elements()
			select new SpecialAttack(){
			id      = (int)x.Element("id"),
			actor      = (int)x.Element("actor"),
			type      = x.Element("type").Value,
			action    = (int)x.Element("action"),
			name    = x.Element("name").Value,
			explanation    = x.Element("explanation").Value,
			costmp    = IsTestCheck   ?   2   :   (int)x.Element("costmp"),
			valu    = (int)x.Element("valu"),
			gacya    = (int)x.Element("gacya"),
			turn    = (int)x.Element("turn"),
			IsUse    = user.specialattack.Any(saved => saved.id == (int)x.Element("id")),
			level    = user.specialattack.Any(saved => saved.id == (int)x.Element("id"))   ?    user.specialattack.FirstOrDefault(saved => saved.id == (int)x.Element("id")).level    :    0
		};
		
		return query.ToDictionary(entry => entry.id);
	}
	
	
	/// <summary>
	/// Level table for special attacks, keyed by its own id; lookups elsewhere match on type and
	/// level together.
	/// </summary>
	private Dictionary<int, SpecialAttackLevel> LoadSpecialAttackLevel() {
		
		TextAsset textasset = (TextAsset)Resources.Load("Xml/SpecialAttackLevel");
		XDocument xml = XDocument.Parse(textasset.text);
		
		var query = from x in xml.Root.Elements()
			select new SpecialAttackLevel(){
			id      = (int)x.Element("id"),
			type    = x.Element("type").Value,
			level    = (int)x.Element("level"),
			val    = (int)x.Element("valu"),
			turn    = (int)x.Element("turn"),
			nextMoney    = (int)x.Element("nextMoney")
		};

		return query.ToDictionary(entry => entry.id);
	}
	
	
	private Dictionary<int, Enemy> LoadEnemy() {

		TextAsset textasset = (TextAsset)Resources.Load("Xml/enemy");
		XDocument xml = XDocument.Parse(textasset.text);

		// Every enemy attack is set to level 1; levelVal and levelTurn are left unfilled for
		// enemies.
		var allSP = LoadSpecialAttack("EnemySpecialAttack");
		foreach(var item in allSP) {
			allSP[item.Key].level = 1;
		}
		
		var query = from x in xml.Root.Elements()
			select new Enemy(){
			id      = (int)x.Element("id"),
			name    = x.Element("name").Value,
			imagename    = x.Element("imagename").Value,
			explanation    = x.Element("explanation").Value,
			level      = (int)x.Element("lv"),
			max_hp      = (int)x.Element("hp"),
			max_mp      = (int)x.Element("mp"),
			drop_item      = (int)x.Element("drop_item"),
			drop      = (float)x.Element("drop"),
			drop_exp      = (int)x.Element("exp"),
			drop_money      = (int)x.Element("money"),
			sp = allSP.Values.Where(sp => sp.actor == (int)x.Element("id")).ToDictionary(sp => sp.id)
		};

		return query.ToDictionary(entry => entry.id);
	}
	
	/// <summary>
	/// Keyed by level number. ExpCalculation reads level[copy_lv + 1] whenever any higher key
	/// exists, so the keys must be consecutive.
	/// </summary>
	private Dictionary<int, LevelStatus> LoadLevelStatus() {

		TextAsset textasset = (TextAsset)Resources.Load("Xml/level");
		XDocument xml = XDocument.Parse(textasset.text);
		
		var query = from x in xml.Root.Elements()
			select new LevelStatus(){
			level = (int)x.Element("lv"),
			energy = (int)x.Element("energy"),
			hp = (int)x.Element("hp"),
			mp = (int)x.Element("mp"),
			need_exp = (int)x.Element("exp"),
			total_exp = (int)x.Element("exp_total")
		};

		return query.ToDictionary(entry => entry.level);
	}
	
	/// <summary>
	/// IsClear depends only on whether the save's g1.map list holds the id, not on that record's
	/// clear flag.
	/// </summary>
	private Dictionary<int, Map> LoadMap() {
		
		TextAsset textasset = (TextAsset)Resources.Load("Xml/map");
		XDocument xml = XDocument.Parse(textasset.text);
		
		var query = from x in xml.Root.Elements()
			select new Map(){
				id = (int)x.Element("id"),
				enemy      = (int)x.Element("enemy"),
				cost    = IsTestCheck   ?   2   :   (int)x.Element("cost"),
				name    = x.Element("name").Value,
				bg = (int)x.Element("bg"),
				area_grp = (int)x.Element("area_group"),
				IsClear    = user.g1.map.Any(saved => saved.id == (int)x.Element("id"))
		};
		
		return query.ToDictionary(entry => entry.id);
	}
	
	private Dictionary<int, CollectionItem> LoadCollectionItem() {
		
		TextAsset textasset = (TextAsset)Resources.Load("Xml/CollectionItem");
		XDocument xml = XDocument.Parse(textasset.text);
		
		var query = from x in xml.Root.Elements()
			select new CollectionItem(){
				id = (int)x.Element("id"),
				name    = x.Element("name").Value,
				explanation    = x.Element("explanation").Value,
				IsHas    = user.g1.itemcollection.Any(saved => saved.id == (int)x.Element("id"))
		};
		
		return query.ToDictionary(entry => entry.id);
	}


	// JSONデータ 
	//--------------------------
	
	/// <summary>
	/// JSON読み込み
	/// </summary>
	private SaveData ReadSaveData() {
		// A null result gives a fresh SaveData with defaults and leaves user_status at -1.
		SaveData tmp = GetComponent<JSONs>().Read<SaveData>(SavefName);
		
		if (tmp == null) {
			tmp = new SaveData();
		} else {
			user_status = 1;
		}
		return tmp;
	}

	
	/// <summary>
	/// JSON書き込み
	/// </summary>
	public void WriteSaveData (string s = "") {
		if (IsSave) {
			stringExtensions.Log("【保存】" + s);
			GetComponent<JSONs>().Write<SaveData>(user, SavefName);
		}
	}

	
	/// <summary>
	/// Writes are accepted only while user_status is not 1, and they persist only when
	/// WriteSaveData runs.
	/// </summary>
	public int userid {
		get { return user.id; }
		set {
			if (user_status == 1) {
				return;
			}
			user.id = value;
		}
	}
	
	public string username {
		get { return user.name; }
		set {
			if (user_status == 1) {
				return;
			}
			user.name = value;
		}
	}
	
	public int playerLevel {
		get { return user.g1.level; }
	}

	public int playerExp {
		get { return user.g1.exp; }
	}

	public int playerEnergy {
		get { return user.g1.energy; }
	}

	/// <summary>
	/// Parses lastUpdateString, which a fresh SaveGame leaves unset until updateEnergy or
	/// updateEnergyFullKaihuku fills it.
	/// </summary>
	public DateTime lastTime {
		get {
			return DateTime.Parse(user.g1.lastUpdateString);
		}
	}

	public bool ending {
		get {
			return user.g1.ed;
		}
		set {
			// The flag changes and the save is written only when map Define.LAST_MAP_NO is clear;
			// otherwise the assignment is dropped.
			if (map[Define.LAST_MAP_NO].IsClear) {
				user.g1.ed = value;
				WriteSaveData();
			}
		}
	}

	public void setSpeedLow() {
		user.animationSpeed = Define.BATTLE_SPEED_LOW;
	}

	/// <summary>
	/// With up false it only reports the current speed. With up true, LOW becomes HIGH and any
	/// other value becomes LOW, and the new speed is returned.
	/// </summary>
	public int switchSpeed(bool up = false) {
		if (!up) {
			return user.animationSpeed;
		}

		switch(user.animationSpeed) {
		case Define.BATTLE_SPEED_LOW: user.animationSpeed = Define.BATTLE_SPEED_HIGH; break;
		default: user.animationSpeed = Define.BATTLE_SPEED_LOW; break;
		}
		return user.animationSpeed;
	}
	
	/// <summary>
	/// Draws a random player special attack id. Each pass rolls a fresh 1 to 99 number per attack,
	/// because the integer Random.Range excludes 100. Attacks whose gacya is at least that roll
	/// become candidates, so gacya 100 always qualifies and 0 never does, and one candidate is
	/// picked uniformly. An owned attack whose level row has nextMoney 0 goes into NonUse and the
	/// draw repeats. saveIs false keeps the id for GetPlayerHissatsu; saveIs true clears it.
	/// </summary>
	public int rtnGetHissatsuId_Player(bool saveIs = false) {

		SpecialAttack Hissatsu = null;
		int hissatsuId = 0;

		while (Hissatsu == null) {
			if (NonUse.Count >= SingletonMonoBehaviour<GameData>.Instance.playerHissatsuAll.Count) {
					break;
			}

			var candidateIds = SingletonMonoBehaviour<GameData>.Instance.playerHissatsuAll.Where(pair => pair.Value.gacya >= UnityEngine.Random.Range(1,100)).Select(pair => pair.Value.id).ToList();

			hissatsuId = candidateIds[UnityEngine.Random.Range(0, candidateIds.Count)];

			if (NonUse.Any(id => id == hissatsuId)) {
				continue;
			}

			Hissatsu = SingletonMonoBehaviour<GameData>.Instance.playerHissatsuAll[hissatsuId];
			if (Hissatsu.IsUse) {
				var next = SingletonMonoBehaviour<GameData>.Instance.splevel.Values
					.Where(spl => spl.type == Hissatsu.type)
						.Where(spl => spl.level == Hissatsu.level)
							.FirstOrDefault();
				// next is the splevel row for the attack's current level; nextMoney 0 excludes the
				// attack from this and later draws.
				if (next.nextMoney == 0) {
					NonUse.Add(hissatsuId);
					Hissatsu = null;
				}
			}
		}
		// Reached only through the break, once every attack is in NonUse, so the result is 0.
		if (Hissatsu == null) {
			hissatsuId = 0;
		}

		if (saveIs) {
			keepGacyaGetNum = 0;
		} else {
			keepGacyaGetNum = hissatsuId;
		}
		return hissatsuId;

	}

		/// <summary>
		/// Id kept by the last rtnGetHissatsuId_Player call with saveIs false; GetPlayerHissatsu
		/// resets it to 0 after use.
		/// </summary>
		int keepGacyaGetNum;
		/// <summary>
		/// Grants the pending draw: an owned attack gains a level, and an unowned one is added at
		/// level 1. It then writes the save and returns a message naming the player and the attack.
		/// It indexes playerHissatsuAll directly with keepGacyaGetNum, so that key must exist.
		/// </summary>
		public string GetPlayerHissatsu() {
			string str = "error..";
			var Hissatsu = SingletonMonoBehaviour<GameData>.Instance.playerHissatsuAll[keepGacyaGetNum];
			
			string name = player[Hissatsu.actor].name;
			
			if (Hissatsu.IsUse) {
				SingletonMonoBehaviour<GameData>.Instance.updateSPLevel(Hissatsu.id);
				str = name + " " + Hissatsu.name + "のレベルが上がりました";
			} else {
				SingletonMonoBehaviour<GameData>.Instance.addNewHissatsu(Hissatsu.id);
				str = name + " " + Hissatsu.name + "を取得しました";
			}
			
			WriteSaveData();
			
			keepGacyaGetNum = 0;

			return str;
		}
	
	/// <summary>
	/// Adds a level-1 record to the save and marks the in-memory attack owned. It does not call
	/// LoadPlayer, so levelVal and levelTurn keep their values until the next reload.
	/// </summary>
	public void addNewHissatsu(int idx) {
		
		var target = playerHissatsuAll[idx];
		
		user.specialattack.Add(new UserPlayerSpecialAttack{id = target.id, level = 1, actor = target.actor});
		player[target.actor].sp[target.id].IsUse = true;
		player[target.actor].sp[target.id].level = 1;
	}
	
	/// <summary>
	/// Raises every save record with this id by one, and the in-memory entry with it. LoadPlayer
	/// then rebuilds everything from the save, so levelVal and levelTurn follow the new level.
	/// </summary>
	public void updateSPLevel(int idx) {
		
		for (int count = 0; count < user.specialattack.Count; ++count) {
			if (user.specialattack[count].id == idx) {
				user.specialattack[count].level++;
				player[user.specialattack[count].actor].sp[idx].level++;
			}
		}

		player = LoadPlayer();
	}
	
	/// <summary>
	/// Adds val and caps the result at the current level's energy, with no lower bound. With cap 20
	/// and energy 18, val 5 gives 20 and val -30 gives -12. Stamps lastUpdate with dt, or now when
	/// dt is null, and stores its string form for lastTime.
	/// </summary>
	public void updateEnergy(int val, DateTime? dt = null) {
		user.g1.energy += val;
		user.g1.energy = (level[playerLevel].energy >= user.g1.energy) ? user.g1.energy : level[playerLevel].energy;
		user.g1.lastUpdate = (dt ?? DateTime.Now);
		user.g1.lastUpdateString = user.g1.lastUpdate.ToString();
	}

	/// <summary>
	/// Refills energy to the current level's maximum and stamps the time the same way updateEnergy
	/// does.
	/// </summary>
	public void updateEnergyFullKaihuku() {
		user.g1.energy = level[playerLevel].energy;
		user.g1.lastUpdate = DateTime.Now;
		user.g1.lastUpdateString = user.g1.lastUpdate.ToString();
	}
	
	/// <summary>
	/// Adds getval to the stored exp and spends it on level-ups while a higher level exists and the
	/// next need_exp fits. Example: level 1, exp 3, getval 10, need_exp 10 for level 2 and 15 for
	/// level 3 gives val 13, then level 2 with 3 left, then a stop. Each level-up refills energy to
	/// that level's value, and LoadPlayer then rescales costmp.
	/// </summary>
	public void ExpCalculation(int getval) {
		var val = getval + playerExp;
		var copy_lv = playerLevel;
		while (level.Keys.Any(lv => lv > copy_lv)) {

			var need = level[copy_lv + 1].need_exp;
			if (need > val) {
				break;
			}
			copy_lv += 1;
			val -= need;
			user.g1.energy = level[copy_lv].energy;
		}
		user.g1.exp = val;
		user.g1.level = copy_lv;

		player = LoadPlayer();
	}

	/// <summary>
	/// Adds val to gameMoney and returns the new total; the default 0 just reads it.
	/// </summary>
	public int updateReturnGameMoney(int val = 0) {
		return user.gameMoney += val;
	}

	public void updateRealMoney(int count) {
		user.realMoney = count;
	}

	/// <summary>
	/// 実通貨増減
	/// </summary>
	/// <returns>The real money.</returns>
	/// <param name="val">Value.</param>
	public int calculateRealMoney(int val = 0) {
		int count = user.realMoney;
		if (val == 0) {
			return count;
		}

		var rtn = count + val;
		count = rtn;
		return rtn;
	}

	public int updateReturnExp(int val = 0) {
		return user.g1.exp += val;
	}
	
	/// <summary>
	/// Does nothing for a card already owned; otherwise it marks the card owned and adds a save
	/// record dated now, without writing the save.
	/// </summary>
	public void updateGetSpecialCard(int num) {
		
		if (specialcard[num].IsHas) {
			return;
		}
		specialcard[num].IsHas = true;
		
		user.spcard.Add(new UserSpecialCardCollection{id = num, day = DateTime.Now});
	}

	/// <summary>
	/// アイテム取得
	/// </summary>
	/// <returns>The get item.</returns>
	/// <param name="num">Number.</param>
	public int updateGetItem(int num) {

		// Returns 0 for an item already owned, otherwise the item id. An existing save record with
		// that id gets its day refreshed instead of a second record being added.
		if (collectionitem[num].IsHas) {
			return 0;
		}
		collectionitem[num].IsHas = true;

		if (user.g1.itemcollection.Any(saved => saved.id == num)) {
			user.g1.itemcollection.FirstOrDefault(saved => saved.id == num).day = DateTime.Now;
		} else {
			user.g1.itemcollection.Add(new UserItemCollection{id = num, day = DateTime.Now});
		}

		return num;
	}

	public void updateClearMap(int num) {
		
		// Already-clear maps are left alone; otherwise an existing record is set clear and
		// redated, or a new record is added.
		if (map[num].IsClear) {
			return;
		}
		map[num].IsClear = true;

		if (user.g1.map.Any(saved => saved.id == num)) {
			user.g1.map.FirstOrDefault(saved => saved.id == num).clear = true;
			user.g1.map.FirstOrDefault(saved => saved.id == num).day = DateTime.Now;
		} else {
			user.g1.map.Add(new UserMap{id = num, clear = true, day = DateTime.Now});
		}
	}

	#region オリ

	/// <summary>
	/// Membership test on the save's getOriginalCode list; addOriginalCode appends without checking
	/// for duplicates.
	/// </summary>
	public bool checkOriginalCode(int num) {
		return user.getOriginalCode.Any(aaa => aaa == num);
	}
	public void addOriginalCode(int num) {
		user.getOriginalCode.Add(num);
	}

	/// <summary>
	/// Builds a new table keyed 1 to 3 on each call; each entry holds a code string, a reward type
	/// string, a count and a deadline.
	/// </summary>
	public Dictionary<int, OriginalCode> rtnCode() {
		var t = new Dictionary<int, OriginalCode>();
		int id = 1;
		t.Add(id, new OriginalCode(){code = "5dc8tv1mh", type = "real_money", count = 5, deadline = new DateTime(2222,2,2)});
		id = 2;
		t.Add(id, new OriginalCode(){code = "pv6hjugf", type = "real_money", count = 1, deadline = new DateTime(2015,8,1)});
		id = 3;
		t.Add(id, new OriginalCode(){code = "akjhg54k", type = "game_money", count = 2980, deadline = new DateTime(2015,8,1)});
		return t;
	}

	#endregion

	public class CardType {
		public int no;
		public string name;
		public string type;
	}
	public class SpecialCard {
		public int id;			//番号
		public string type;
		public string name;
		public string explanation;
		public int valu;
		public int turn;
		public bool IsHas;	//所持してるかどうか
		public bool IsUsed;	//このバトルで使ってしまったかどうか
		public int rewa_grp1;
		public int rewa_grp2;
		public int rewa_grp3;
	}
	public class Player {
		public int id;
		public string name;
		public string imagename;
		public string explanation;
		public Dictionary<int, SpecialAttack> sp;
		public bool IsUse;//どこかのデッキにセットされてるか
	}
	public class SpecialAttack {//プレイヤー用
		public int id;//かぶり無し
		public int actor;   //プレイヤーのid
		public string type;//回復か攻撃か
		public int action;//行動アニメならチャージ相当
		public string name;//表示用名前
		public string explanation;//説明
		public int costmp;//プレイヤーのみ
		public int valu;//効果値
		public int turn;//ターン数
		public bool IsUse;//どこかにセットされてるか
		public int gacya;//ガチャ確率
		public int level; //レベル
		public int levelVal; //レベル効果
		public int levelTurn; //レベルターン効果
	}
	public class SpecialAttackLevel {//レベルテーブル
		public int id;
		public string type;
		public int level; //レベル
		public int val; //レベル効果
		public int turn; //レベルターン効果
		public int nextMoney;
	}
	public class Enemy {
		public int id;//ボスかどうかはマイナス判定で許す
		public string name;
		public string imagename;
		public string explanation;
		public int level;
		public int max_hp;//このデータをHpにコピーすることは無い。Hpはレベル毎に増減
		public int max_mp;
		public int drop_item;
		public float drop;
		public int drop_exp;
		public int drop_money;
		public Map map;
		public Dictionary<int, SpecialAttack> sp;
	}
	public class LevelStatus {
		public int level;
		public int energy; //ステミナ
		public int hp;
		public int mp;
		public int need_exp;
		public int total_exp;
	}
	public class Map {
		public int id;
		public int cost;
		public string name;
		public int enemy;
		public int bg;
		public int area_grp;
		public bool IsClear;
	}
	public class CollectionItem {
		public int id;
		public string name;
		public string explanation;
		public bool IsHas;
	}



	/// <summary>
	/// Holds everything that is persisted. A new instance starts with player ids 1 to 3 and one
	/// level-1 special attack for each (ids 1, 6 and 11 on actors 1, 2 and 3).
	/// </summary>
	public class SaveData {
		public int animationSpeed;
		public int id;
		public string name;
		public int realMoney;
		public int gameMoney;
		public List<UserPlayer> player;
		public List<UserPlayerSpecialAttack> specialattack;
		public List<UserSpecialCardCollection> spcard;
		public List<int> getOriginalCode;

		/// <summary>
		/// Constructing SaveData constructs SaveGame, which reads GameData.Instance.level, so
		/// SaveData can be created only after level is loaded.
		/// </summary>
		public SaveGame g1 = new SaveGame();

		public SaveData() {
			this.id = 0;
			this.animationSpeed = Define.BATTLE_SPEED_LOW;
			this.realMoney = 0;
			this.gameMoney = 0;
			this.getOriginalCode = new List<int>();
			this.name = "ななし";
			this.player = new List<UserPlayer>() {
				new UserPlayer(){id = 1},
				new UserPlayer(){id = 2},
				new UserPlayer(){id = 3}
			};
			this.spcard = new List<UserSpecialCardCollection>();
			this.specialattack = new List<UserPlayerSpecialAttack>() {
				new UserPlayerSpecialAttack(){id = 1, level = 1, actor = 1},
				new UserPlayerSpecialAttack(){id = 6, level = 1, actor = 2},
				new UserPlayerSpecialAttack(){id = 11, level = 1, actor = 3}
			};
		}
	}

	public class SaveGame {
		public int level;
		public int energy;
		public DateTime lastUpdate;
		public string lastUpdateString;
		public int exp;
		public List<UserMap> map;
		public List<UserItemCollection> itemcollection;
		public bool ed;
		/// <summary>
		/// Starts at level 1 with that level's full energy and lastUpdate set to now;
		/// lastUpdateString stays null.
		/// </summary>
		public SaveGame() {
			this.ed = false;
			this.level = 1;
			this.energy = SingletonMonoBehaviour<GameData>.Instance.level[this.level].energy;
			this.lastUpdate = DateTime.Now;
			this.exp = 0;
			this.map = new List<UserMap>();
			this.itemcollection = new List<UserItemCollection>();
		}
	}

	public class UserPlayer {
		public int id;
		public DateTime day;
	}
	public class UserPlayerSpecialAttack {
		public int id;
		public int actor;
		public int level;
	}
	public class UserSpecialCardCollection {
		public int id;
		public DateTime day;
	}
	public class UserItemCollection {
		public int id;
		public DateTime day;
	}
	public class UserMap {
		public int id;
		public bool clear;
		public DateTime day;
	}

	public class OriginalCode {
		public string code;
		public string type;
		public int count;
		public DateTime deadline;
	}

	public enum AnimationType {
		WAIT = 0,
		DAMAGE,
		DIE,
		ATTACK,
		sp1,
		sp2,
		sp3,
		sp4,
		sp5
	};

	/// <summary>
	/// Values 1 to 5 in the same order as the LoadAllCardsDic keys: atk, def, ref, dbl, sp.
	/// </summary>
	public enum NormalCard {
		normalAtack = 1,
		normalDefense,
		refresh,
		doubleAttack,
		specialAtack
	};
}
