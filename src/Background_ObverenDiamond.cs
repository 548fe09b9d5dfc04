/*
 * Bobs the object around its starting local Y, first rising by distance and then swinging without
 * end between minus and plus distance, each leg taking speed seconds.
 */
using UnityEngine;
using System.Collections;

public class Background_ObverenDiamond : MonoBehaviour {

	public float speed;
	public float distance;

	float defaultYPosition; 

	void Start () {
		StartCoroutine (C_Float ());
	}
	
	IEnumerator C_Float () {
		defaultYPosition = transform.localPosition.y;
		LeanTween.moveLocalY (gameObject, defaultYPosition + distance, speed).setEase (LeanTweenType.easeInOutQuad);
		// The first leg covers half a full swing: with distance 10 it moves 10 units, while each
		// later leg moves 20.
		yield return new WaitForSeconds (speed);
		while (true) {
			LeanTween.moveLocalY (gameObject, defaultYPosition - distance, speed).setEase (LeanTweenType.easeInOutQuad);
			yield return new WaitForSeconds (speed);
			LeanTween.moveLocalY (gameObject, defaultYPosition + distance, speed).setEase (LeanTweenType.easeInOutQuad);
			yield return new WaitForSeconds (speed);
		}
	}
}
