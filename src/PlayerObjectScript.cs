/*
 * Moves this object between its parent's children whose names contain "pos", used as a ring of
 * slots numbered 1 to 3 in sibling order. Slot 1 is the selected place: reaching it makes this
 * object the selected player, opens its info view and tints it white. Every other slot tints it
 * gray.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PlayerObjectScript : MonoBehaviour {
  public int IdxNumber = 0;

  private int positionNumber = 0;
  private List<GameObject> slots = new List<GameObject>();

	void Awake () {
    foreach(Transform t in transform.parent.transform){
      if(t.name.Contains("pos")){
        slots.Add(t.gameObject);
      }
    }
    Init();
	}

  public void Init(){
    if(IdxNumber == 0){
      return;
    }
  }

  public void setPosition(int num){
    positionNumber = num;
    transform.localPosition = slots[positionNumber - 1].transform.localPosition;
  }

  /// <summary>
  /// Wraps around the ring. From 3 with d=1 the value goes to 4 and then 1. From 1 with d=-1 it
  /// goes to 0 and then 3.
  /// </summary>
  public void movePosition(int d = 1){
    positionNumber += d;
    if(positionNumber < 1){
      positionNumber = 3;
    }
    else if(positionNumber > 3){
      positionNumber = 1;
    }
    transform.localPosition = slots[positionNumber - 1].transform.localPosition;
    if(positionNumber == 1){
      MainManager.Instance.selectPlayerId = IdxNumber;
      MainManager.Instance.ctrlMap().OpenInfoView(IdxNumber);
      GetComponent<Image>().color = Color.white;
    }
    else{
      GetComponent<Image>().color = Color.gray;
    }
  }

  public void CenterProperties(){
    if(positionNumber != 1)return;
    // Only the object in slot 1 is moved to the last sibling, which draws it above the other UI
    // siblings.
    transform.SetAsLastSibling();
  }
}
