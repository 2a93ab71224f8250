/*
 * Settings panel for two volume sliders. The sliders are only read and written when the object is
 * named "sounds". On enable, the saved MUSIC and SOUNDS_EFFECT values (100 when absent) are loaded
 * into the sliders. On disable, the slider values are written back and SoundManager reapplies the
 * volumes.
 */
using UnityEngine;
using UnityEngine.UI;

//=============================================
//設定画面を管理する
//=============================================
public class SetPlayerPrefs : MonoBehaviour
{  
	//設定の保存で利用するキー
	private const string SETTING_SOUNDS = "sounds";
  [SerializeField]
  private GameObject SetObj_1 = null;
  [SerializeField]
  private GameObject SetObj_2 = null;
  private int loadedMusic = 0;
  private int loadedEffect = 0;

  void Init(){
    // Clears the values remembered from the last load, so the comparison in SaveSoundsSetting only
    // sees values loaded during this enable.
    loadedMusic = 0;
    loadedEffect = 0;
  }

  public void changeValueee(){
    // The cast truncates a fractional slider value, for example 42.7 becomes 42. This path sets
    // the values without calling PlayerPrefs.Save.
    int v1 = (int)SetObj_1.GetComponent<Slider>().value;
    int v2 = (int)SetObj_2.GetComponent<Slider>().value;
    PlayerPrefs.SetInt("MUSIC",v1);
    PlayerPrefs.SetInt("SOUNDS_EFFECT",v2);
    SoundManager.Instance.new_settingVolume();
  }

	void OnEnable()
	{
    Init();
		//サウンド設定の呼び出し
		if(name == SETTING_SOUNDS)
		{
			LoadSoundsSetting();
		}
	}

	//=============================================
	//サウンド設定をロードする
	//=============================================
	void LoadSoundsSetting()
	{
    loadedMusic = PlayerPrefs.GetInt("MUSIC", 100);
    loadedEffect = PlayerPrefs.GetInt("SOUNDS_EFFECT", 100);
    SetObj_1.GetComponent<Slider>().value = loadedMusic;
    SetObj_2.GetComponent<Slider>().value = loadedEffect;
	}


	//=============================================
	//サウンド設定をセーブする
	//=============================================
	void SaveSoundsSetting()
	{
    int v1 = (int)SetObj_1.GetComponent<Slider>().value;
    int v2 = (int)SetObj_2.GetComponent<Slider>().value;
    PlayerPrefs.SetInt("MUSIC",v1);
    PlayerPrefs.SetInt("SOUNDS_EFFECT",v2);
    // PlayerPrefs.Save flushes to disk only when a value differs from what was loaded at enable.
    // The SetInt calls above update the values either way.
    if(loadedMusic != v1 || loadedEffect != v2){
      ("**[save]**" + v1 + "==" + v2).Log();
      PlayerPrefs.Save();
    }
    
    SoundManager.Instance.new_settingVolume();
	}

	void OnDisable()
	{
    if(name == SETTING_SOUNDS)
    {
		  SaveSoundsSetting();
    }
	}
}
