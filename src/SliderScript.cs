/*
 * Drives a Slider and its label. edit animates the value toward a target, and the changed...
 * methods write the label in one of three formats.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class SliderScript : MonoBehaviour{

  [SerializeField]
  private Text valText = null;
  private Transform t = null;

  void Awake(){
    t = this.transform;
  }

  public void Init(int max,int val){
    t.gameObject.GetComponent<Slider>().maxValue = max;
    t.gameObject.GetComponent<Slider>().value = val;
  }

  public void edit(int val){
    StartCoroutine(editSlider(val));
  }

  IEnumerator editSlider(int v_kekka){
    float org = t.gameObject.GetComponent<Slider>().value;
    // The step is a tenth of the distance, with a minimum of 1, and is truncated to an int when
    // applied. For 0 to 35: the step is 3.5, applied as 3, giving 0, 3 ... 33. Then 36 overshoots,
    // the loop breaks, and the final line sets exactly 35.
    int sign = (org > v_kekka)?-1:1;
    float sa = org - v_kekka;
    sa = (sa < 0)?sa*-1:sa;
    float step = (sa/10f);
    step = (step < 1)?1f:step;

    while(org != v_kekka){
      org += (int)(sign * step);
      if(sign < 0 && org < v_kekka){break;}
      if(sign > 0 && org > v_kekka){break;}
      t.gameObject.GetComponent<Slider>().value = org;


      // Each iteration resumes on a later frame, so the animation spreads across frames.
      yield return new WaitForSeconds(0.0001f);
      if(org < 0){break;}
      if(org > t.gameObject.GetComponent<Slider>().maxValue){break;}
    }

    t.gameObject.GetComponent<Slider>().value = v_kekka;
    yield break;
  }

  public void changedValueToMax(){
    Slider s = t.gameObject.GetComponent<Slider>();
    valText.text = s.value + "/" + s.maxValue;
  }

  public void changedValue(){
    valText.text = t.gameObject.GetComponent<Slider>().value + "";
  }

  public void changedValueNeedExp(){
    Slider s = t.gameObject.GetComponent<Slider>();
    // Shows the amount still needed to reach the maximum, for example 100 - 37 shows 63.
    valText.text = "" + (s.maxValue - s.value);
  }
}
