/*
 * Reusable message panel with yes, no and ok buttons, each of which plays its own sound and hides
 * the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessagePanelScript : MonoBehaviour {

	public Text txt;
	public Button yes;
	public Button no;
	public Button ok;

	/// <summary>
	/// Shows the panel with empty text; by default yes and no are visible and ok is hidden.
	/// </summary>
	public void Init (bool yAct=true, bool nAct=true, bool oAct=false) {
		this.gameObject.SetActive(true);

		txt.text = string.Empty;

		yes.onClick.RemoveAllListeners();
		yes.gameObject.SetActive(yAct);
		// Each button's runtime listeners are cleared before the close handler is added, so
		// repeated Init calls don't stack handlers; handlers a caller attached earlier are dropped
		// too, so callers must add theirs after Init.
		yes.onClick.AddListener(() => OnClickYesBtn ());
		no.onClick.RemoveAllListeners();
		no.gameObject.SetActive(nAct);
		no.onClick.AddListener(() => OnClickNoBtn ());
		ok.onClick.RemoveAllListeners();
		ok.gameObject.SetActive(oAct);
		ok.onClick.AddListener(() => OnClickOkeyBtn ());
	}

	public void OnClickNoBtn () {
		SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.close);
		setActiveFalse();
	}

	public void OnClickYesBtn () {
		SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.exe);
		setActiveFalse();
	}

	public void OnClickOkeyBtn () {
		SoundManager.Instance.EffectSoundPlay(SoundManager.EffectSound.other);
		setActiveFalse();
	}

	private void setActiveFalse () {
		this.gameObject.SetActive(false);
	}
		

}
