/*
 * Runs one gacha screen. Init hides the result popup, attaches a Gacya to obj_ctrl and arms the
 * tap, and a single tap then stops the music and starts the animation. When the animation ends,
 * Gacya calls setCallBackEnd, which shows the popup with the text from keepHissatsuName; pressing
 * OK restarts the music and destroys this object. keepHissatsuName must be called after Init,
 * because Init clears the text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class GacyaMainScript : MonoBehaviour
	, IPointerClickHandler
{

	[SerializeField]
	private GameObject obj_ctrl;

	[SerializeField]
	private GameObject pop_box;
	

	#region メンバ関数

	private bool IsTouch = false;

	private string msg_text = string.Empty;

	
	public void keepHissatsuName(string s){
		msg_text = s;
	}


	/// <summary>
	/// 初期化
	/// </summary>
	public void Init()
	{
		//必殺技取得のポップを非表示
		this.pop_box.SetActive(false);
		
		//ガチャスクリプトをアタッチ
		this.obj_ctrl.AddComponent<Gacya>	();
		
		//二重タップ防止処理初期化
		IsTouch = true;
		
		msg_text = string.Empty;
		
	}
	
	/// <summary>
	/// マウス入力処理
	/// </summary>
	public void OnPointerClick(PointerEventData eventData)
    {
    	// The click sound plays even for an ignored tap, because it comes before the IsTouch
    	// check.
    	SingletonMonoBehaviour<SoundManager>.Instance.EffectSoundPlay(SoundManager.EffectSound.other);
    	//抜ける処理
        if(!IsTouch) { return; }
		
		IsTouch = false;
		
		//Stop
		SingletonMonoBehaviour<SoundManager>.Instance.musicSource.Stop();
		
		SingletonMonoBehaviour<SoundManager>.Instance.SubSoundPlay(SoundManager.EffectSound.gacyaBG);
        
        obj_ctrl.GetComponent<Gacya>().playAnimation();
        
    }
    
    
    /// <summary>
    /// ガチャ終了時に呼び出されるメソッド
    /// </summary>
    public void setCallBackEnd()
    {
		
		MessagePanelScript popup = pop_box.GetComponent<MessagePanelScript>();
		
		popup.Init(false,false,true);
		
		SingletonMonoBehaviour<SoundManager>.Instance.SubSoundPlay(SoundManager.EffectSound.rare);
		
		popup.txt.text = this.msg_text;
		
		popup.ok.onClick.AddListener( () =>
        {
        	
        	//再生
			SingletonMonoBehaviour<SoundManager>.Instance.musicSource.Play();
        	
			//削除処理
			Destroy(this.gameObject);
			
        });
		
    }
    
    #endregion
}
