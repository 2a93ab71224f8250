/*
 * On each change, passes the input field's text through SafeSubstringInByte with a limit of 20.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextInputScript : MonoBehaviour {
  private InputField mUIInput;

  private int mMaxByteCount = 20;
  
  void Awake(){
    mUIInput = GetComponent<InputField>();
  }

  public void OnValueChange()
  {
    mUIInput.text = mUIInput.text.SafeSubstringInByte(mMaxByteCount);
  }
}
