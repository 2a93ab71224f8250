/*
 * Shows the souvenir list for one area group at a time. Awake loads the souvenir and card sprites
 * and builds seven area groups once from GameData's maps and special cards, so GameData must
 * already be filled by then. OnClickLeftRight steps between groups with wraparound. switchingArea
 * redraws everything for selectedAreaIdx: one slot per map with that map's enemy drop item, the
 * group's reward cards, and the footer message.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class ItemInfoController : MonoBehaviour
{
	[SerializeField] private Text area_name;
	[SerializeField] private GameObject items_area;
	[SerializeField] private GameObject reward_obj_1;
	[SerializeField] private GameObject reward_obj_2;
	Sprite[] card_sprite;
	Sprite[] omiyage_sprite;

	/// <summary>
	/// Key into AreaGrp, kept within 1..AreaGrp.Count.
	/// </summary>
	int selectedAreaIdx = 1;
	Dictionary<int,AreaGroup> AreaGrp;


	/// <summary>
	/// maps holds GameData map keys and reward holds special card keys, both in query order.
	/// </summary>
	private class AreaGroup
	{
		public string name;
		public int[] maps;
		public int[] reward; 		/*spcial card*/
	};

	void Awake()
	{
		omiyage_sprite = Resources.LoadAll<Sprite>("Sprites/omiyage");
		card_sprite = Resources.LoadAll<Sprite>("Sprites/card");

        getAreaGroupInfo();
	}

	/// <summary>
	/// Moves n groups and wraps at the ends, assuming keys run 1..Count: with 7 groups, 7+1 becomes
	/// 1 and 1-1 becomes 7; a larger step only wraps to the far end.
	/// </summary>
	public void OnClickLeftRight(int n = 1)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.EffectSoundPlay(SoundManager.EffectSound.other);
		selectedAreaIdx += n;
		if(selectedAreaIdx > AreaGrp.Count){	/*右端*/
			selectedAreaIdx = 1;
		}else if(selectedAreaIdx <= 0){		/*左端*/
			selectedAreaIdx = AreaGrp.Count;
		}
		switchingArea();
	}

    public void Init()
    {
		gameObject.SetActive(true);
		SingletonMonoBehaviour<MainManager>.Instance.ctrlMenu().titleChange("おみやげリスト");
		switchingArea();

		// The hint shows only while the pref reads 0, then it is set to 1 so later calls skip it.
		if(SingletonMonoBehaviour<MainManager>.Instance.getPrefsInt("FIRST_POP_OMIYAGE") == 0){/*一度しか呼ばないよ*/
			MessagePanelScript scr = SingletonMonoBehaviour<MainManager>.Instance.scrMsgP();
			scr.Init(false,false,true);
			scr.txt.text = "敵キャラを倒すと手に入る「おみやげ」集めて奥の手カードをゲットしよう！";
			SingletonMonoBehaviour<MainManager>.Instance.setPrefsIntOne("FIRST_POP_OMIYAGE");
		}
    }

	public void switchingArea()
	{
		area_name.text = AreaGrp[selectedAreaIdx].name;

		/*list of enemy to get item*/
		List<int> item_idx = new List<int>();/*collection_item.id*/

		foreach(int x in AreaGrp[selectedAreaIdx].maps){
			/*具体的にどいつが対象collection_itemが知りたい*/
			item_idx.Add(SingletonMonoBehaviour<GameData>.Instance.enemy[SingletonMonoBehaviour<GameData>.Instance.map[x].enemy].drop_item);
		}

		/*2..あるてい分.SetActiveしたらOrder.LayeredImagesで順番前後しないっぽい*/
		for(int i=0; i < items_area.transform.childCount; i++)
		{
			// Slot i is shown only if the group has an i-th map; surplus slots are hidden and maps
			// beyond the slot count get no slot.
			bool switch_active = i < item_idx.Count;
			items_area.transform.GetChild(i).gameObject.SetActive(switch_active);
			if(switch_active)
			{
				Image image = items_area.transform.GetChild(i).GetComponentInChildren<Image>();

				// Owned drops show the sprite named omiyage_<item id> in white, with the child
				// label hidden.
				if(SingletonMonoBehaviour<GameData>.Instance.collectionitem[item_idx[i]].IsHas)
				{
					image.sprite = System.Array.Find(omiyage_sprite, (sprite) => sprite.name.Equals("omiyage_"+item_idx[i]));
					image.color = Color.white;
					image.transform.GetChild(0).gameObject.SetActiveEx(false);
				}else{
					// Unowned drops show a black silhouette labelled with the name of maps[i],
					// which is the map whose enemy drops it, because item_idx follows maps order.
					image.color = Color.black;
					image.transform.GetChild(0).gameObject.SetActiveEx(true);
					image.transform.GetChild(0).gameObject.GetComponent<Text>().text = SingletonMonoBehaviour<GameData>.Instance.map[AreaGrp[selectedAreaIdx].maps[i]].name;
				}
			}
		}

		int ownedCount=0;
		/*3..spclCard*/
		reward_obj_2.SetActive(AreaGrp[selectedAreaIdx].reward.Length > 1);
		// With more than two rewards, each later card overwrites reward_obj_2, so the last one is
		// what remains.
		for(int i=0; i < AreaGrp[selectedAreaIdx].reward.Length; i++)
		{
			int index = AreaGrp[selectedAreaIdx].reward[i];
			// Index 0 fills reward_obj_1, and every later index fills reward_obj_2, shown only then.
			GameObject reward_buffer = (i == 0) ? reward_obj_1 : reward_obj_2;/*二枚あったりなかったりだから；；*/

			if(SingletonMonoBehaviour<GameData>.Instance.specialcard[index].IsHas)
			{
				reward_buffer.GetComponentInChildren<Image>().sprite = System.Array.Find(card_sprite, (sprite) => sprite.name.Equals("sp_"+index));
				ownedCount++;
			}else{
				// Unowned cards show the fixed sprite sp_11 or sp_12 by slot instead of their own.
				string placeholderName = (i == 0) ? "sp_11" : "sp_12";
				reward_buffer.GetComponentInChildren<Image>().sprite = System.Array.Find(card_sprite, (sprite) => sprite.name.Equals(placeholderName));
			}
		}

		/*4.アノテーション*/
		string msg = string.Empty;
		// An empty reward list equals ownedCount 0, so it also gets the completion text.
		if(AreaGrp[selectedAreaIdx].reward.Length == ownedCount){
			msg = "祝・コンプリート！";
		}else{
			msg = "リストを埋めると\n奥の手カードを\n一枚ゲット！";
		}
		// The message goes to the child named area_name under reward_obj_1's parent, not to the
		// area_name field.
		reward_obj_1.transform.parent.transform.FindChild("area_name").GetComponent<Text>().text = msg;
	}

	void getAreaGroupInfo()
	{
		AreaGrp = new Dictionary<int, AreaGroup>(){
			{1,new AreaGroup(){name="北海道・東北"}},
			{2,new AreaGroup(){name="中部"}},
			{3,new AreaGroup(){name="近畿"}},
			{4,new AreaGroup(){name="四国"}},
			{5,new AreaGroup(){name="中国"}},
			{6,new AreaGroup(){name="九州・沖縄"}},
			{7,new AreaGroup(){name="関東"}}
		};
		foreach(var item in AreaGrp)
		{
			// Each group collects the keys of maps whose area_grp equals the group key.
			AreaGrp[item.Key].maps = SingletonMonoBehaviour<GameData>.Instance.map.Where(m => m.Value.area_grp == item.Key)
				.Select(m => m.Key).ToArray();
		}
		foreach(var item in AreaGrp)
		{
			// A card joins every group named in any of its three reward fields, so one card can
			// reward several groups.
			AreaGrp[item.Key].reward = SingletonMonoBehaviour<GameData>.Instance.specialcard.Where(card =>(card.Value.rewa_grp1 == item.Key) || (card.Value.rewa_grp2 == item.Key) || (card.Value.rewa_grp3 == item.Key)).Select(card => card.Key).ToArray();
		}
	}
}
