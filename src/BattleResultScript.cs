/*
 * Shows the battle result as a series of panels, one for each tap. SetData records the starting
 * level, starting experience and win flag, and resets the panels; show then stores the rewards and
 * plays the first step. Each tap advances showstatus through the experience bar, item, special
 * card and bonus panels, skipping any that are empty. After the last step it returns to the map
 * panel, playing the ending first on a first win of the last map. The experience bar runs as a
 * separate coroutine that reads showstatus to skip its animation and sets it back to 2 when it
 * finishes.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;

public class BattleResultScript : MonoBehaviour
{
	[SerializeField]
	private GameObject box_box;
	[SerializeField]
	private GameObject win;
	[SerializeField]
	private GameObject lose;
	[SerializeField]
	private GameObject levelup;
	[SerializeField]
	private GameObject boxBase;
	[SerializeField]
	private GameObject boxItem;
	[SerializeField]
	private GameObject boxBonus;
	[SerializeField]
	private GameObject boxOkunote;

	/// <summary>
	/// Tap lock: cleared as a step starts and set again one second later, so repeated taps within
	/// that time are ignored.
	/// </summary>
	private bool IsTouch;
	private int orgLevel;
	private int orgExp;
	private bool vs_result;
	private int getExp;
	private int getItem;
	private int getMoney;
	private int getBonusCount;
	private List<int> getOkunote;
	/// <summary>
	/// Next result step: 0 shows the experience panel, 1 only advances the count, 2 to 4 show the
	/// item, special card and bonus panels, and any later value leaves the screen.
	/// </summary>
	private int showstatus;

	/// <summary>
	/// Must be called before show, because Init clears the reward fields that show fills in.
	/// </summary>
	public void SetData(bool vs, int level, int e)
	{
		orgLevel = level;
		orgExp = e;
		vs_result = vs;
		Init();
	}

	private void Init()
	{
		//表示がずらさせていたので元に戻す
		Vector3 position = box_box.transform.position;
		position.y = 143;
		box_box.transform.position = position;

		win.SetActive(false);
		lose.SetActive(false);
		levelup.SetActive(false);
		boxBase.SetActive(false);
		boxItem.SetActive(false);
		boxBonus.SetActive(false);
		boxOkunote.SetActive(false);
		foreach (Transform t in boxOkunote.transform)
		{
			if (t.name == "image")
			{
				for (int i = 0; i < t.childCount; i++)
				{
					t.GetChild(i).gameObject.SetActive(false);
				}
				break;
			}
		}

		getExp = 0;
		getItem = 0;
		getMoney = 0;
		getBonusCount = 0;
		getOkunote = new List<int>();
		showstatus = 0;
	}

	/// <summary>
	/// Null okunote becomes an empty list so the special card step can check Count safely.
	/// </summary>
	public void show(int m, int e, int item = 0, int bon = 0, List<int> okunote = null)
	{
		getExp = e;
		getMoney = m;
		getItem = item;
		getBonusCount = bon;
		getOkunote = okunote ?? new List<int>();
		if (vs_result == false)
		{
			lose.SetActive(true);
		}
		else
		{
			win.SetActive(true);
		}
		// The lock is opened here so that the first PanelTouch call runs immediately without a
		// tap.
		IsTouch = true;
		this.PanelTouch();
	}

	public void PanelTouch()
	{
		if (!IsTouch)
		{
			return;
		}
		IsTouch = false;
		SingletonMonoBehaviour<SoundManager>.Instance.EffectSoundPlay(SoundManager.EffectSound.other);
		StartCoroutine(exePanelTouch());
	}

	private IEnumerator exePanelTouch()
	{
		bool shown = false;
		switch (showstatus)
		{
			case 0:
				showstatus++;
				expbaseBox();
				shown = true;
				break;
			// Reached only when a tap comes while the bar is still animating; raising showstatus
			// to 2 makes expSlider jump straight to the final values.
			case 1:
				showstatus++;
				shown = true;
				break;
			default:
				break;
		}
		// A step with nothing to show falls through to the next one within the same tap.
		if (!shown && showstatus == 2)
		{
			showstatus++;
			if (getItem != 0)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.SubSoundPlay(SoundManager.EffectSound.rare);
				itemBox();
				shown = true;
			}
		}
		if (!shown && showstatus == 3)
		{
			showstatus++;
			if (getOkunote.Count != 0)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.SubSoundPlay(SoundManager.EffectSound.rare);
				okunoteBox();
				shown = true;
			}
		}
		if (!shown && showstatus == 4)
		{
			showstatus++;
			if (getBonusCount != 0)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.SubSoundPlay(SoundManager.EffectSound.rare);
				bonusBox();
				shown = true;
			}
		}
		// All steps are done: the ending plays before the map panel only when the last map is won
		// and the ending is not yet flagged as seen.
		if (!shown)
		{
			if (MainManager.Instance.selectMapId == Define.LAST_MAP_NO && vs_result == true && SingletonMonoBehaviour<GameData>.Instance.ending == false)
			{
				GameObject ending = Instantiate(Resources.Load("Prefabs/OPED")) as GameObject;
				ending.GetComponent<MovScript>().Ending();
			}
			SingletonMonoBehaviour<MainManager>.Instance.switchingPanel(Define.MAP____PANEL);
		}

		yield return new WaitForSeconds(1.0f);
		IsTouch = true;
	}

	private void expbaseBox()
	{
		boxBase.SetActive(true);
		boxBase.transform.FindChild("moneyvalu").GetComponent<Text>().text = getMoney.ToString();
		boxBase.transform.FindChild("expvalu").GetComponent<Text>().text = getExp.ToString();
		StartCoroutine(expSlider(boxBase.transform.FindChild("Slider").GetComponent<Slider>(), orgLevel, orgExp, getExp));
	}

	private void itemBox()
	{
		boxItem.SetActive(true);
		// The item panel's title uses the map of the first enemy whose drop_item matches the item
		// id.
		string mapName = SingletonMonoBehaviour<GameData>.Instance.enemy.Values.FirstOrDefault(enemy => enemy.drop_item == getItem).map.name;
		boxItem.transform.FindChild("Text").GetComponent<Text>().text = mapName + "のおみやげをゲット！";
		Sprite[] sprites = Resources.LoadAll<Sprite>("Sprites/omiyage");
		boxItem.transform.FindChild("Image").GetComponent<Image>().sprite = Array.Find(sprites, s => s.name.Equals("omiyage_" + getItem));
	}

	private void okunoteBox()
	{
		boxOkunote.SetActive(true);
		Sprite[] sprites = Resources.LoadAll<Sprite>("Sprites/card");
		Transform images = null;
		foreach (Transform t in boxOkunote.transform)
		{
			if (t.name == "image")
			{
				images = t;
				break;
			}
		}
		// The "image" group needs at least as many children as there are ids; each child shows
		// "sp_<id>".
		for (int i = 0; i < getOkunote.Count; i++)
		{
			images.GetChild(i).gameObject.SetActive(true);
			images.GetChild(i).GetComponent<Image>().sprite = Array.Find(sprites, s => s.name.Equals("sp_" + getOkunote[i]));
		}
	}

	private void bonusBox()
	{
		boxBonus.SetActive(true);
	}

	/// <summary>
	/// Fills the bar one point at a time with a 0.1 s pause per point. A tap that sets showstatus
	/// to 2 or more skips ahead. Without a tap, the loop ends once the gained points are used up.
	/// </summary>
	private IEnumerator expSlider(Slider expSlider, int olv, int oexp, int gexp)
	{
		// At the highest level there is no next threshold, so the bar is shown full and the loop
		// is skipped.
		if (SingletonMonoBehaviour<GameData>.Instance.level.Keys.Any(lv => lv == olv + 1))
		{
			expSlider.maxValue = SingletonMonoBehaviour<GameData>.Instance.level[olv + 1].need_exp;
			expSlider.value = oexp;
		}
		else
		{
			expSlider.maxValue = oexp;
			expSlider.value = oexp;
			gexp = -1;
			yield return new WaitForSeconds(0.01f);
		}

		// Runs gexp + 1 times; for example, oexp 8, gexp 3 and need_exp 10 show 8, then 9, then a
		// level-up resets to 0, and the bar ends at 1.
		for (; gexp >= 0;)
		{
			gexp--;
			expSlider.value = oexp++;

			if (SingletonMonoBehaviour<GameData>.Instance.level[olv + 1].need_exp == oexp)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.EffectSoundPlay(SoundManager.EffectSound.levelUP);
				olv += 1;
				if (SingletonMonoBehaviour<GameData>.Instance.level.Keys.Any(lv => lv == olv + 1))
				{
					expSlider.maxValue = SingletonMonoBehaviour<GameData>.Instance.level[olv + 1].need_exp;
					expSlider.value = oexp = 0;
				}
				else
				{
					expSlider.maxValue = 1;
					expSlider.value = 1;
					gexp = -1;
				}
				levelup.SetActive(true);
				// When skipping, each level-up pauses for 0.5 s instead of 1 s.
				if (showstatus == 2)
				{
					yield return new WaitForSeconds(0.5f);
				}
				else
				{
					yield return new WaitForSeconds(1.0f);
				}
			}

			// After a skip, if the level shown differs from GameData's playerLevel, the bar jumps
			// to playerLevel's threshold and playerExp and stops.
			if (showstatus >= 2)
			{
				if (olv != SingletonMonoBehaviour<GameData>.Instance.playerLevel)
				{
					if (levelup.activeSelf == true)
					{
						levelup.SetActive(false);
					}
					levelup.SetActive(true);
					if (SingletonMonoBehaviour<GameData>.Instance.level.Keys.Any(lv => lv == SingletonMonoBehaviour<GameData>.Instance.playerLevel + 1))
					{
						expSlider.maxValue = SingletonMonoBehaviour<GameData>.Instance.level[SingletonMonoBehaviour<GameData>.Instance.playerLevel + 1].need_exp;
						expSlider.value = SingletonMonoBehaviour<GameData>.Instance.playerExp;
					}
					else
					{
						expSlider.maxValue = 1;
						expSlider.value = 1;
					}
					break;
				}
			}
			else
			{
				yield return new WaitForSeconds(0.1f);
			}
		}
		// Setting showstatus to 2 makes the next tap go to the item step, whether or not the
		// animation was skipped.
		showstatus = 2;
	}
}
