/*
 * Hides or destroys the game object it is attached to.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimationFinScript : MonoBehaviour {
	
	public void ActivateOff(){
		gameObject.SetActive(false);
	}

	public void Destrrrooooy(){
		Destroy(gameObject);
	}
}
