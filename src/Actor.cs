/*
 * Drives one battle fighter: its HP and MP bars, its timed and turn-based effects, and its
 * SpriteStudio body and effect animations. Init must run first; Update then looks again each frame
 * for the body and effect roots among the children until both are found and their callbacks are
 * hooked. HitDamage on the fighter being hit routes the opponent's animation user data to this
 * fighter's OnUserData. There, numeric keys play the hurt animation, and only the first one
 * applies the reduced damage. efectCheck ticks the timed effect once per call.
 */
using UnityEngine;

public class Actor : MonoBehaviour{
	public Script_SpriteStudio_PartsRoot ssroot;	// スプライトスタジオのオブジェクト格納
	public Script_SpriteStudio_PartsRoot ssefct;
	private int _idx;
	
	public bool AnimeFinishFlg=true;
	
	// HPMP
	public State hp;
	public State mp;
	private int _level;
	
	// ターン制効果以外
	private string turn_efe_type;
	private int turn_efe_val;
	// ターン用エフェクト
	private string efe_type;
	/// <summary>
	/// efe_turn counts the ticks left and becomes -1 after the last one, so the next efectCheck
	/// clears the effect; efe_flg turns true on the first tick, and a "def" effect cuts damage only
	/// after that.
	/// </summary>
	private int efe_turn;
	private int efe_val;
	private bool efe_flg;
	
	private int first_frame_no;
	/// <summary>
	/// Damage set by HitDamage and applied on the first numeric key; mprefFlg decides whether the
	/// same amount is also added as MP to the Actor on the callback's object.
	/// </summary>
	private int hitDamage;
	private bool mprefFlg = true;

	public bool shield_flg;
	public bool dbl_attack_flg;

	public enum efctEnum{
		PROTECT,
		RECOVERY,
		GROW,
		CHARGE,
		WARUTAMA,
	}
	
	// こそあど
	private Transform t;
	private Transform effectRoot;
	
	// 上側か下側か
	private string own;

	
	void Awake () {
		t = this.transform;
	}

	// プロパティ
	public int Index{
        set { _idx = value; }
        get { return _idx; }
    }
    
    // 初期化
    public void Init(int idx, int lv, int maxHp, int maxMp, string owner){
		// The State constructors look up their slider bars in the battle status area, so that UI
		// must exist before Init runs.
		_idx = idx;
		own = owner;
		_level = lv;
		hp = new State("hp", maxHp, own);
		mp = new State("mp", maxMp, own);
		
		// エフェクト部分初期化
		efectInit();
		// アクターつくる
		effectRoot = MainManager.Instance.InstantiateGameObject(
			(Resources.Load("Prefabs/effect_Control") as GameObject), t).transform;
		if(own == "p"){ effectRoot.Rotate(0, 180, 0); }
		Vector3 ef = effectRoot.localPosition; ef.z = -10; effectRoot.localPosition = ef;
    }
    
    void Update(){
		if(null == ssroot){ SetScriptSpriteStudioPartsRoot(); }
		if(null == ssefct){ SetScriptSpriteStudioPartsEffect(); }
    }

	// レベルプロパティ
	public int level{
        set { _level = value; }
        get { return _level; }
    }
    
    //   ---------------  エフェクト関連  ---------------  
    
    public void turn_efect_ini(){
		turn_efe_type = string.Empty;
		turn_efe_val = 0;
	}
	public void turnefectSet(string ty, int v){
		turn_efe_type = ty;
		turn_efe_val = v;
	}
	
	// ターン数物初期化
	private void efectInit(){
		efe_type = null;
		efe_turn = 0;
		efe_val = 0;
		efe_flg = false;
	}
	// エフェクトの実数値をとっとく
	public void efectSet(string ty, int tu, int v){
		// Replaces any running timed effect and resets efe_flg, so a new "def" effect cuts no
		// damage until its first efectCheck tick.
		efe_type = ty;
		efe_turn = tu;
		efe_val = v;
		efe_flg = false;
		if(ty=="levelplus") EffectPlaySet((int)efctEnum.GROW);
	}
	// レベルプラスだけ値返す
	public int plus(){
		if(efe_turn <= 0) return 0;
		if(efe_type == null) return 0;
		if(efe_type != "levelplus") return 0;
		return efe_val;
	}
	// ターン終了時にエフェクト影響チェック
	public void efectCheck(){
		// Trace for efe_turn 2: the first call applies the effect and drops the count to 1, the
		// second applies it and drops it to 0 and then -1, and the third clears it, so it ticks
		// exactly twice. A count of 0 never ticks and is never cleared here.
		if(efe_turn <= 0){
			// falseだったらターン制効果消す
			if(efe_turn < 0) efectInit();
			return;
		}
		if(efe_type == null) return;
		efe_flg = true;
		("ターン効果中：" + efe_type + "-->" + efe_turn + "回目").Log();
		switch(efe_type){
			case "refHP":
				// 数値はパーセントで入れてっかんね
				hp.refreshPer(efe_val);
				EffectPlaySet((int)efctEnum.RECOVERY);
				break;
			case "refMP":
				mp.refreshPer(efe_val);
				EffectPlaySet((int)efctEnum.CHARGE);
				break;
		}
		efe_turn--;
		if(efe_turn == 0) efe_turn = -1;
	}

	public void refreshNumber(int num){
		GameObject ob = MainManager.Instance.InstantiateGameObject(
			(Resources.Load("Prefabs/DamegePopArea") as GameObject), this.transform);
		DamagePopUpScript dmg = ob.GetComponent<DamagePopUpScript>();
		dmg.SetDamege(num, own);
	}

	
	//   ---------------  SpriteStudio関連  ---------------  
	
	private void SetScriptSpriteStudioPartsRoot()
	{
		int iCount = t.childCount;
		Transform trp = null;
		// The first child holding a root is the fighter's own; the effect that Init adds comes after it.
		for (int i = 0; i < iCount && null == ssroot; ++i) {
			trp = t.GetChild(i);
			ssroot = trp.gameObject.GetComponent<Script_SpriteStudio_PartsRoot>();
		}
		
		if(null != ssroot) ssroot.RateTimeAnimation = GameData.Instance.switchSpeed();
		if(null != ssroot) ssroot.FunctionPlayEnd = new Library_SpriteStudio.FunctionCallBackPlayEnd(FinishAnimationCallBack);
		if(null != ssroot) ssroot.FunctionUserData = new Library_SpriteStudio.FunctionCallBackUserData(OnUserData);
	}
	
	// ユーザーデータ
	private void OnUserData(GameObject obj,
							string PartsName, Library_SpriteStudio.AnimationData AnimationDataParts, int AnimationNo, int FrameNoDecode, int FrameNoKeyData,
							Library_SpriteStudio.KeyFrame.ValueUser.Data Data,
							bool FlagWayBack)
	{
		if(Data.IsNumber){
			if(first_frame_no == 0) first_frame_no = FrameNoKeyData;
			AnimationChange(1, 0, (int)Data.Number);
			SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.damage);
			
			if(shield_flg){
				EffectPlaySet((int)efctEnum.PROTECT);
			}
			
			// ダメージを与えるキーフレームの移動中にステータスを更新，にすると
			// 「与えステータス-減り-受けステータス」みたいな不自然変移になるので
			// 最初の一回だけにするよ
			if(first_frame_no < FrameNoKeyData){ return; }
			// ステータスをtry
			if(hitDamage > 0){
				// Trace: hitDamage 100, a ticked "def" effect of 30 and a turn "def" of 20 give
				// cutRate 50, then 0.5, so 100 - 50 = 50 is dealt; a total above 100 percent would
				// give a negative value, hence the clamp to 0.
				float cutRate = 0;
				if(efe_type == "def" && efe_flg){
					cutRate = efe_val;
				}
				// ターン制効果がDEF（全守り）ならを加味
				if(turn_efe_type == "def"){ cutRate += turn_efe_val; }
				
				("" + hitDamage + " > " + efe_val + "--" + turn_efe_val + " = " + cutRate).Log();
				cutRate /= 100;
				hitDamage -= (int)(hitDamage * cutRate);
				(hitDamage + " .. ").Log();
				if(hitDamage < 0){ hitDamage = 0; }
				GameObject ob = MainManager.Instance.InstantiateGameObject(
					(Resources.Load("Prefabs/DamegePopArea") as GameObject), this.transform);
				DamagePopUpScript dmg = ob.GetComponent<DamagePopUpScript>();
				dmg.SetDamege(hitDamage, own);
				// HP has no lower clamp, so it can fall below zero, which FinishAnimationCallBack
				// and AnimationPlay test for.
				hp.damage(hitDamage);
				if(mprefFlg)
					obj.GetComponent<Actor>().mp.refresh(hitDamage);
			}
		}
	}
	
	public void HitDamage(int d = 0, bool mpref = true)
	{
		// ac is the opponent; its body's user-data callback is pointed at this fighter's
		// OnUserData so the opponent's attack keys land here, and resetting first_frame_no makes
		// the next numeric key the damage key.
		Actor ac = (own == "p")? BattleController.e_actor: BattleController.p_actor;
		hitDamage = d; mprefFlg = mpref;
		first_frame_no = 0;
		ac.ssroot.FunctionUserData = new Library_SpriteStudio.FunctionCallBackUserData(OnUserData);
	}
	
	//   -------------------  エフェクト用アニメーション  -------------------  
	
	private void SetScriptSpriteStudioPartsEffect(){
		// エフェクトが未生成なら何もしない
		if(null == effectRoot) return;
		
		int iCount = effectRoot.childCount;
		Transform trp = null;
		// Keeps the component of the last child only, so the result is null whenever the last
		// child has none.
		for (int i = 0; i < iCount; ++i) {
			trp = effectRoot.GetChild(i);
			ssefct = trp.gameObject.GetComponent<Script_SpriteStudio_PartsRoot>();
		}
		
		if(null != ssefct) ssefct.FunctionPlayEnd = new Library_SpriteStudio.FunctionCallBackPlayEnd(FinishAnimation);
	}
	
	public bool FinishAnimation(GameObject objCtl)
	{
		ssefct.HideSetForce(true, false, false);
		return true;
	}

	/// <summary>
	/// Animation 2 is left as is; hurt (1) goes back to normal (0) unless HP is below zero; any
	/// other non-zero action goes back to normal and raises AnimeFinishFlg.
	/// </summary>
	public bool FinishAnimationCallBack(GameObject objCtl)
	{
		// ダメージ時は次の動きを待たない
		if(ssroot.AnimationNo == 2){ return true; }
		// 被ダメージ時は通常に戻す
		if(ssroot.AnimationNo == 1){
			// HP切れたら大人しくする
			if(hp.val < 0){ return true; }
			ssroot.AnimationPlay(0, 0);
			return true;
		// 通常・アクション終了時には止まる
		}else if(ssroot.AnimationNo != 0){
			ssroot.AnimationPlay(0, 0);
			AnimeFinishFlg=true;
		}
		return true;
	}
	
	/// <summary>
	/// Runs by name through Invoke from AnimationChange, so renaming it breaks that call.
	/// </summary>
	private void AnimationPlay()
	{
		// HP切れたら再生回数を止める
		if(hp.val < 0){ ssroot.PlayTimes = 0; }
		ssroot.AnimationPlay(-1, -1);
	}
	
	private void EffectPlay()
	{
		switch(ssefct.AnimationNo){
			case (int)efctEnum.PROTECT: SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.protect); break;
			case (int)efctEnum.RECOVERY: SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.refresh); break;
			case (int)efctEnum.CHARGE: SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.mprefresh); break;
			case (int)efctEnum.GROW: SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.levelplus); break;
		}
		ssefct.HideSetForce(false, false, false);
		ssefct.AnimationPlay(-1, -1);
	}
	
	// とりあえずキャラの番号とアニメーション番号の指定
	public void AnimationChange(int act, float inTime = 0, int playcount = 1)
	{
		ssroot.AnimationNo = act;
		ssroot.PlayTimes = playcount;
		// とりあえず並列化してみたりも.. invokeとか
		Invoke("AnimationPlay", inTime);
	}
	
	public void EffectPlaySet(int act, float inTime = 0)
	{
		ssefct.AnimationNo = act;
		ssefct.PlayTimes = 1;
		// とりあえず並列化してみたりも.. invokeとか
		Invoke("EffectPlay", inTime);
	}
	
	// HPMPステータス　---->　UIん
	public class State{
		private GameObject slider_object;	// スライダー
		private string kind;
		private string own;
		private int _val, _max;
		
		public State(string k, int m, string o)
		{
			kind = k;
			own = o;
			string barPrefix = (own == "e")? "header_bar_": "footer_bar_" ;
			slider_object = MainManager.Instance.ctrlBtl().statusArea.transform.FindChild(barPrefix + kind).gameObject;
			max = m;
		}
		
		// ステータスを決めまーす
		public int val{
			get { return _val; }
			set {
				_val = (value <= _max)? value : _max;
				slider_object.GetComponent<SliderScript>().edit(_val);
			}
		}
		public int max{
			get { return _max; }
			set {
				_max = value;
				// Setting max fills HP but empties MP, and resets the slider to match.
				_val = (kind == "mp")? 0: _max;
				slider_object.GetComponent<SliderScript>().Init(_max, _val);
			}
		}
		
		// ダメージ計算
		public void damage(int v)
		{
			val = _val - v;
		}
		
		// ヒールすんます
		public void refresh(int v)
		{
			if(kind == "hp") setNumActor(v);
			val = _val + v;
		}
		
		// パーセンテージでヒールすんます
		public void refreshPer(float per = 100)
		{
			// Trace: max 200 at 25 gives 50; the cast truncates, so max 35 at 10 percent gives 3.
			int mv = (int)(_max * (per / 100f));
			if(kind == "hp") setNumActor(mv);
			val = _val + mv;
		}
		
		// 外から取ったほうがセンスあるね
		void setNumActor(int v)
		{
			if(own == "p"){
				BattleController.p_actor.refreshNumber(v);
			}else{
				BattleController.e_actor.refreshNumber(v);
			}
		}
	}
}
