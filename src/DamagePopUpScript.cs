/*
 * Shows a damage number as one spawned digit object per character, placed on the left or the
 * right, revealing the digits one at a time and then fading and destroying itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DamagePopUpScript : MonoBehaviour {

	[SerializeField]
	GameObject damegePrefab;

	private string act;
	private int damege;
	/// <summary>
	/// Must be called before Start runs, since Start reads both values; act "p" places the number
	/// at x 120, and anything else at -120.
	/// </summary>
	public void SetDamege(int v, string o) {
		this.damege = v;
		this.act = o;
	}

	void Start () {

		int cnt = damege.ToString ().Length;

		Transform tm_tr = this.transform;
		instantiateDigits (cnt);

		Vector3 pos = tm_tr.localPosition;
		if(act == "p") {
			pos.x = 120;
		} else {
			pos.x = -120;
		}
		pos.y = -100;
		pos.z = 5;
		tm_tr.localPosition = pos;


		//数値の表示
		int StrCnt = 0;
		// Relies on the spawned digits being the first children in order: for 253, child 0 gets
		// '2', child 1 '5' and child 2 '3', and every text under each digit is set.
		foreach (char a in damege.ToString ()) {
			foreach (Transform x in tm_tr.GetChild (StrCnt).transform) {
				x.GetComponent<Text> ().text = string.Empty + a;
			}

			StrCnt++;
		}

		StartCoroutine (showNumber (cnt));

	}

	void instantiateDigits(int cnt) {
		for (int i = 0; i < cnt; i++) {
			MainManager.Instance.InstantiateGameObject (damegePrefab, this.transform);
		}
	}

	IEnumerator showNumber (int c) {

		// Destruction is scheduled up front at 3 seconds, independent of how long the reveal and
		// fade take.
		Destroy (this.gameObject, 3f);

		Transform tt = this.transform;

		for (int i = 0; i < c; i++) {
			tt.GetChild (i).gameObject.SetActive (true);
			yield return new WaitForSeconds (0.1f);
		}

		// Alpha steps from 0.9 down to 0 in ten steps 0.01 seconds apart; this needs a CanvasGroup
		// on this object.
		for (int b = 9; 0<=b; b--) {
			this.GetComponent <CanvasGroup>().alpha = b / 10f;
			yield return new WaitForSeconds (0.01f);
		}
	}
}
