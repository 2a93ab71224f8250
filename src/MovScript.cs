/*
 * Runs a click-advanced scripted scene of text and character images. Opening or Ending resets the
 * step counter, builds a step table, shows step 0 at once and starts its music clip. Each later
 * click plays an effect sound and applies the next step: its text goes into the text box, and each
 * of the eleven character objects is switched on or off by that step's flags. Awake hides all of
 * them first. Pattern and storyClickCount are the state shared between the start methods and the
 * click handler.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MovScript : MonoBehaviour {
  /// <summary>
  /// One scene step, holding the text and one visibility flag per character object. Flags default
  /// to false, so a step only lists the objects it shows.
  /// </summary>
  class SetAction{
    public int no = 0;
    public string txt;
    public bool yurutama_1 = false;
    public bool yurutama_2 = false;
    public bool yurutama_3 = false;
    public bool hokkaido_1 = false;
    public bool hokkaido_2 = false;
    public bool hokkaido_3 = false;
    public bool builder_1 = false;
    public bool builder_2 = false;
    public bool builder_3 = false;
    public bool builder_4 = false;
    public bool tokyo = false;
  }

  [SerializeField]
  private Text box_test = null;

  [SerializeField]
  private GameObject yurutama_1 = null;
  [SerializeField]
  private GameObject yurutama_2 = null;
  [SerializeField]
  private GameObject yurutama_3 = null;

  [SerializeField]
  private GameObject hokkaido_1 = null;
  [SerializeField]
  private GameObject hokkaido_2 = null;
  [SerializeField]
  private GameObject hokkaido_3 = null;

  [SerializeField]
  private GameObject builder_1 = null;
  [SerializeField]
  private GameObject builder_2 = null;
  [SerializeField]
  private GameObject builder_3 = null;
  [SerializeField]
  private GameObject builder_4 = null;

  [SerializeField]
  private GameObject tokyo = null;


  public AudioClip OPSound,EDSound;

  /// <summary>
  /// Index of the next step to show. After step k is applied it holds k+1.
  /// </summary>
  private int storyClickCount = 0;
  /// <summary>
  /// Keyed by step index from 0. exeClickStoryClickCount looks up Pattern[storyClickCount], so the
  /// keys must run 0..Count-1 without gaps.
  /// </summary>
  private Dictionary<int,SetAction> Pattern;
  private string storyType = string.Empty;

	void Awake () {
    yurutama_1.SetActive(false);
    yurutama_2.SetActive(false);
    yurutama_3.SetActive(false);

    hokkaido_1.SetActive(false);
    hokkaido_2.SetActive(false);
    hokkaido_3.SetActive(false);

    builder_1.SetActive(false);
    builder_2.SetActive(false);
    builder_3.SetActive(false);
    builder_4.SetActive(false);

    tokyo.SetActive(false);
  }

  public void Opening(){
    storyClickCount = 0;
    storyType = "op";
    Pattern = createOpeningPattern();
    // Going through the click handler shows step 0 before any user click and plays the click
    // effect as well.
    OnClickStoryClickCount();
    SoundManager.Instance.PlaySingle(OPSound);
  }

  public void Ending(){
    storyClickCount = 0;
    storyType = "ed";
    Pattern = createEndingPattern();
    OnClickStoryClickCount();
    SoundManager.Instance.PlaySingle(EDSound);
  }

  public void OnClickStoryClickCount(){
    // Clicks before Opening or Ending has built a pattern are ignored.
    if(Pattern == null)return;
    SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.other);
    exeClickStoryClickCount();
  }

  /// <summary>
  /// Requires Pattern to be set. Unlike OnClickStoryClickCount, this method does not check for null
  /// and does not play the click sound.
  /// </summary>
  public void exeClickStoryClickCount(){
    // Past the last step, set first_check, set ending only for the ending scene, and destroy this
    // object after 0.5 s. Clicks during that delay take this same path again.
    if(Pattern.Count <= storyClickCount){
      MainManager.Instance.first_check = true;
      if(storyType == "ed"){
        GameData.Instance.ending = true;
      }
      Destroy(gameObject,0.5f);
      return;
    }
    // Opening has 8 steps. After Opening runs, the counter is 1. Seven clicks show steps 1 to 7,
    // and the eighth click finds 8 <= 8 and ends the scene.
    box_test.text = Pattern[storyClickCount].txt;

    // Every object is set on every step, whether its flag is true or false, so nothing shown by
    // the previous step stays visible unless the new step asks for it.
    yurutama_1.SetActive(Pattern[storyClickCount].yurutama_1);
    yurutama_2.SetActive(Pattern[storyClickCount].yurutama_2);
    yurutama_3.SetActive(Pattern[storyClickCount].yurutama_3);

    hokkaido_1.SetActive(Pattern[storyClickCount].hokkaido_1);
    hokkaido_2.SetActive(Pattern[storyClickCount].hokkaido_2);
    hokkaido_3.SetActive(Pattern[storyClickCount].hokkaido_3);

    builder_1.SetActive(Pattern[storyClickCount].builder_1);
    builder_2.SetActive(Pattern[storyClickCount].builder_2);
    builder_3.SetActive(Pattern[storyClickCount].builder_3);
    builder_4.SetActive(Pattern[storyClickCount].builder_4);

    tokyo.SetActive(Pattern[storyClickCount].tokyo);

    storyClickCount++;
  }

  Dictionary<int,SetAction> createOpeningPattern(){
    // idx is incremented after each Add, which keeps each key equal to the step's position in the
    // sequence.
    int idx = 0;
    Dictionary<int,SetAction> Pattern = new Dictionary<int, SetAction>();
    // This step sets no flags, so all character objects are hidden and only the text appears.
    Pattern.Add(idx,new SetAction{no = idx + 1,txt = "―遠い未来のある日のこと―"});idx++;

    Pattern.Add(idx,new SetAction{no = idx + 1,hokkaido_2 = true,builder_1 = true,txt = "ビルダー：さあ、今日も張り切って着ぐるみの仕事がんばるぞ"});idx++;
    Pattern.Add(idx,new SetAction{no = idx + 1,hokkaido_3 = true,builder_2 = true,txt = "ビルダー：な、なんだなんだ！？（座ってた着ぐるみが勝手に動きだす）"});idx++;

    Pattern.Add(idx,new SetAction{no = idx + 1,yurutama_1 = true,hokkaido_3 = true,builder_2 = true,txt = "ワルタマA：ふふふ、全国の着ぐるみは僕たちワルタマが頂いた！"});idx++;
    Pattern.Add(idx,new SetAction{no = idx + 1,yurutama_1 = true,hokkaido_3 = true,builder_2 = true,txt = "ビルダー：なんてことだ…これでは日本各地で仕事が出来ない"});idx++;

    Pattern.Add(idx,new SetAction{no = idx + 1,yurutama_2 = true,hokkaido_1 = true,builder_2 = true,txt = "ワルタマA：んーそれは残念だったね。じゃあ僕たちは好きに暴れさせてもらうよ"});idx++;
    Pattern.Add(idx,new SetAction{no = idx + 1,yurutama_2 = true,hokkaido_1 = true,builder_3 = true,txt = "ビルダー：それは困る！その着ぐるみを返してもらおう！"});idx++;

    Pattern.Add(idx,new SetAction{no = idx + 1,yurutama_2 = true,hokkaido_1 = true,builder_3 = true,txt = "―かくして、奪われた着ぐるみとの戦いが始まった―"});idx++;
    return Pattern;
  }

  Dictionary<int,SetAction> createEndingPattern(){
    int idx = 0;
    Dictionary<int,SetAction> Pattern = new Dictionary<int, SetAction>();

    Pattern.Add(idx,new SetAction{no = idx + 1, yurutama_3 = true,builder_4 = true,tokyo = true,txt = "―こうして、奪われたすべての着ぐるみを取り戻すことが出来た―"});idx++;

    Pattern.Add(idx,new SetAction{no = idx + 1, yurutama_3 = true,builder_4 = true,tokyo = true,txt = "ワルタマU：こ、こんなはずでは…"});idx++;

    Pattern.Add(idx,new SetAction{no = idx + 1, yurutama_3 = true,builder_4 = true,tokyo = true,txt = "ビルダー：これに懲りたらもう二度と着ぐるみを奪うんじゃないぞ？"});idx++;

    Pattern.Add(idx,new SetAction{no = idx + 1, yurutama_3 = true,builder_4 = true,tokyo = true,txt = "ワルタマU：やだねっ！力を蓄えたらまた戻ってきてやる"});idx++;

    Pattern.Add(idx,new SetAction{no = idx + 1, yurutama_3 = true,builder_3 = true,tokyo = true,txt = "ビルダー：いいさ、それならまた返り討ちにするだけさ"});idx++;

    Pattern.Add(idx,new SetAction{no = idx + 1, yurutama_3 = true,builder_3 = true,tokyo = true,txt = "ワルタマU：くっそぉ…ぜったい前より強くなって帰ってきてやる！"});idx++;


    // The closing step sets no flags, so every character is hidden. The next click ends the scene
    // and sets the ending flag.
    Pattern.Add(idx,new SetAction{no = idx + 1,txt = "―今後が気になるけどところだけど、全面クリアおめでとう―\n 第一章完"});idx++;
    return Pattern;
  }
}
