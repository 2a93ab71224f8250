/*
 * Plays sound effects and background music through three AudioSources, with volumes read from
 * PlayerPrefs. Awake loads the stored MUSIC and SOUNDS_EFFECT values, divides them by 100 and
 * applies them; new_settingVolume repeats this after settings change. Each play method returns
 * early when the volume it checks is 0.
 */
using UnityEngine;
using System;

public class SoundManager : SingletonMonoBehaviour<SoundManager>
{

	/// <summary>
	/// These values index effectSounds, so the array needs an entry at every index up to 15.
	/// </summary>
	public enum EffectSound
	{
		win = 0,
		lose = 1,
		close = 2,
		back = 3,
		exe = 4,
		footer = 5,
		other = 6,
		damage = 7,
		protect = 8,
		refresh = 9,
		levelplus = 10,
		mprefresh = 11,

		gacyaBG = 12,
		levelUP = 13,
		rare = 14,
		gacyaGet = 15
	}

	public AudioSource efxSource;  //SEの音源
	public AudioSource musicSource;  //BGM
	public AudioSource submusicSource;  //Sub BGM

	public AudioClip[] effectSounds;

	/// <summary>
	/// Pitch bounds used by RandomizeSfx.
	/// </summary>
	public float lowPitchRange = 0.95f;
	public float highPitchRange = 1.05f;

	private float effect_volume = 1f;//effect音量
	private float music_volume = 1f;//music音量


	void Awake()
	{
		// For a duplicate, only this component is destroyed, not its GameObject.
		if (this != Instance)
		{
			Destroy(this);
		}
		LoadSoundsSetting();
	
		settingVolume(); //音量調整
	}

	private void settingVolume()
	{
		//音量			
		this.musicSource.volume = this.music_volume;
		this.efxSource.volume = this.effect_volume;
		// The sub source follows the effect volume, not the music volume.
		this.submusicSource.volume = this.effect_volume;
		
	}
	
	public void stopbgm()
	{
		this.musicSource.Stop();
	}
	
	

	//SoundをLoad
	private void LoadSoundsSetting()
	{
		float volume = 1f;
	
		if (PlayerPrefs.HasKey("MUSIC"))
		{
			// The value is stored as an integer and divided by 100, so 80 gives 0.8; a missing key
			// keeps 1.
			volume = PlayerPrefs.GetInt("MUSIC");
			this.music_volume = volume / 100f;
		}

		if (PlayerPrefs.HasKey("SOUNDS_EFFECT"))
		{
			volume = PlayerPrefs.GetInt("SOUNDS_EFFECT");
			this.effect_volume = volume / 100f;
		}
        
	}


    /// <summary>
    /// BGMなどの音量変更を反映させます
    /// </summary>
    public void new_settingVolume()
    {
        //読みこむ
        LoadSoundsSetting();
        //反映させる
        settingVolume();

    }


    /// <summary>
    /// SEを再生する
    /// </summary>
    /// <param name="sound"> 操作する：</param>
    public void EffectSoundPlay(EffectSound sound)
    {
        if (this.efxSource.volume == 0f)
        {
            return;
        }

        //SEに種類を割り当て
        this.efxSource.clip = this.effectSounds[(int)sound];
        this.efxSource.Play();
    }


    /// <summary>
    /// サブ音源でSEを再生する
    /// </summary>
    /// <param name="sound"> 操作する：</param>
    public void SubSoundPlay(EffectSound sound)
    {
        if (this.efxSource.volume == 0f)
        {
            return;
        }

        //SEに種類を割り当て
        this.submusicSource.clip = this.effectSounds[(int)sound];
        this.submusicSource.Play();
    }
    	//BGMを再生する
	public void PlaySingle(AudioClip clip)
	{
		// Asking for the clip already assigned does nothing, so it is not restarted; a muted music
		// source also leaves the clip unchanged.
		if (this.musicSource.clip != clip)
		{
			if (this.musicSource.volume == 0f)
			{
				return;
			}
			this.musicSource.clip = clip;
			this.musicSource.Play();
		}
	}

	//SEの再生の仕方を決めるか
	public void RandomizeSfx(params AudioClip[] clips)
	{
		// The integer form of Random.Range excludes the upper bound, so any index of clips can be
		// picked.
		int randomIndex = UnityEngine.Random.Range(0, clips.Length);
		float randomPitch = UnityEngine.Random.Range(this.lowPitchRange, this.highPitchRange);
		// Pitch and clip are set before the volume check, so they change even when muted, and the
		// pitch carries over to later EffectSoundPlay calls.
		this.efxSource.pitch = randomPitch;
		this.efxSource.clip = clips[randomIndex];

		if (this.efxSource.volume == 0f)
		{
			return;
		}
		this.efxSource.Play();
	}


}
