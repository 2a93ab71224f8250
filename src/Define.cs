using UnityEngine;
using System.Collections.ObjectModel;

public class Define
{

	//ファイルのベースURL
	public const string WEB_URL = "http://www.game-server.example/";
	
	//AppのURL
	public const string APP_URL = WEB_URL + "app/";
	
	/* Setting_Make 未定義 */
	/// <summary>
	/// 定数に利用
	/// </summary>
	public const string GAME_APP_NAME = "きぐるみ奪還計画";

	/// <summary>
	/// 商品IDの接頭辞
	/// </summary>
	public const string PRD_ITEM_NAME = "item_yurutama_";
	
	/// <summary>
	/// 定数に利用
	/// </summary>
	public const int LAST_MAP_NO = 47;

	/// <summary>
	/// 定数に利用
	/// </summary>
	public const int GAMEBONUS_DEADLINE_YEAR = 2015;
	
	/// <summary>
	/// 定数に利用
	/// </summary>
	public const int GAMEBONUS_DEADLINE_MONTH = 8; 
	
	/// <summary>
	/// 定数に利用
	/// </summary>
	public const int GAMEBONUS_DEADLINE_DAY = 31;  
	
	/// <summary>
	/// SettingのMusic情報用のKeyの名前
	/// </summary>
	public const string SETTING_SOUNDS_MUSIC = "MUSIC";
	/// <summary>
	/// SettingのSoundEffect情報用のKeyの名前
	/// </summary>
	public const string SETTING_SOUNDS_SOUND_EFFECT = "SOUNDS_EFFECT";
	/// <summary>
	/// Settingの必殺技初回ポップ情報用のKeyの名前
	/// </summary>
	public const string SETTING_FIRST_POP_HISSATSU = "FIRST_POP_HISSATSU";
	/// <summary>
	/// Settingのおみやげ初回ポップ情報用のKeyの名前
	/// </summary>
	public const string SETTING_FIRST_POP_OMIYAGE = "FIRST_POP_OMIYAGE";
	/// <summary>
	/// Settingのショップ初回ポップ情報用のKeyの名前
	/// </summary>
	public const string SETTING_FIRST_POP_SHOP = "FIRST_POP_SHOP";

	/// <summary>
	/// 配置枚数
	/// </summary>
	public const int MAX_NUM = 5;

	public const int RECOVERY_TIME_SEC = 300;	/* Setting_Battle Y */

	public const int BATTLECARDS_MOVE_VALUE = 45;    /* Setting_Battle カードの配置に関わる因子 */

	public const int NEED_REAL_MONEY_GACYA = 5;	/* Setting_Claim */
	
	public const int NEED_REAL_MONEY_KAIHUKU = 1;	/* Setting_Battle */
	
	/* Setting_Panel ここから */
	public const int START__PANEL = 1;
	public const int MENU___PANEL = 2;
	public const int MAP____PANEL = 3;
	public const int PLAYER_PANEL = 4;
	public const int ITEM___PANEL = 5;
	public const int BATTLE_PANEL = 6;
	public const int SHOP___PANEL = 7;
	public const int OPTION_PANEL = 8;
	/* Setting_Panel ここまで */

	/* Setting_Status ここから */
	public const string SPECIAL_ATTACK      = "atk";
	public const string SPECIAL_DEFENSE     = "def";
	public const string SPECIAL_LEVEL_PLUS  = "levelplus"; 
	public const string SPECIAL_REFRESH_HP  = "refHP"; 
	public const string SPECIAL_REFRESH_MP  = "refMP"; 
	public const string SPECIAL_RESET       = "reset"; 
	public const string SPECIAL_NUMCHANGE   = "change"; 
	public const string SPECIAL_REPLACE     = "replace"; 
	/* Setting_Status ここまで */

	/* Setting_PlayerChar ここから */
	public const string ENEMY_MARK       = "e";
	public const string PLAYER_MARK       = "p";
	public const string HP_MARK           = "hp";
	public const string MP_MARK           = "mp";
	/* Setting_PlayerChar ここまで */

	/* Setting_CONST ここから */
	public const string REAL_MONEY        = "ゆるたま";
	public const string GAME_MONEY        = "おひねり";
	/* Setting_CONST ここまで */

	/* Setting_TYPE ここから */
	public const string REAL_MONEY_TYPE   = "real_money";
	public const string GAME_MONEY_TYPE   = "game_money";
	/* Setting_TYPE ここまで */

	public const string GAME_COST_NAME        = "体力";
	public const string COLLECTION_ITEM_NAME  = "おみやげ";

	/* Setting_Map 未定義 */
	public static ReadOnlyCollection<int> ENEMY_EXCEPTION_IDLIST = System.Array.AsReadOnly(new int[] {0, 45});

	/* Setting_Panel ここから */
	/// <summary>
	/// マップ選択
	/// </summary>
	public const string MAP_MAP_SELECT    = "ここで戦う";
	/// <summary>
	/// キャラクター選択
	/// </summary>
	public const string MAP_PLAYER_SELECT = "ゲームスタート！";
	/* Setting_Panel ここまで */

	/* Setting_PageName 未定義 */
	public const string GAME_PAGENAME_BATTLE_MAP    = "マップ選択";
	public const string GAME_PAGENAME_BATTLE_PLAYER = "プレイヤー選択";
	public const string GAME_PAGENAME_HISSATSU      = "必殺技";
	public const string GAME_PAGENAME_OMIYAGE       = "おみやげリスト";
	public const string GAME_PAGENAME_OPTION        = "オプション";
	public const string GAME_PAGENAME_SHOP          = "ゆるショップ";
	public const string TUTORIAL_FIRST_SELECT     = "saisyo";
	public const string TUTORIAL_SECOND_SELECT    = "bikkurimaaku";
	public const string TUTORIAL_HISSATSU_SELECT  = "hissatsu";
	public const string TUTORIAL_TURN_START       = "sentoukaishi";
	public const string TUTORIAL_TURN_FIN         = "sentouOwari";
	/* Setting_PageName ここまで */

	/* Setting_Panel ここから */
	public const int BATTLE_SPEED_HIGH = 2;
	public const int BATTLE_SPEED_LOW  = 1; 
	/* Setting_Panel ここまで */

	/* Setting_PrefabPath 未定義 */
	public const string PREFAB_HISSATSU_NODE = "Prefabs/SpecialAttackNode";
	public const string PREFAB_NUMBER_POP    = "Prefabs/DamegePopArea";

	/* Setting_SpritePath 未定義 */
	public const string SPRITE_OMIYAGE       = "Sprites/omiyage";
	public const string SPRITE_CARD          = "Sprites/card";
	
	public Define(){}
}
