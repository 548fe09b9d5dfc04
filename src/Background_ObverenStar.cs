/*
 * Twinkles a UI element: after startDelay seconds it fades alpha to 0.25 and back to 1 without
 * end, each half taking speed seconds, so startDelay offsets where the cycle begins.
 */
using UnityEngine;
using System.Collections;

public class Background_ObverenStar : MonoBehaviour {
	public float speed;
	public float startDelay;

	void Start () {
		StartCoroutine (C_Fade ());
	}
	
	IEnumerator C_Fade () {
		yield return new WaitForSeconds (startDelay);
		while (true) {

			LeanTween.alpha (gameObject.GetComponent <RectTransform>(), 0.25f, speed).setEase (LeanTweenType.easeInOutQuad);
			yield return new WaitForSeconds (speed);
			LeanTween.alpha (gameObject.GetComponent <RectTransform>(), 1f, speed).setEase (LeanTweenType.easeInOutQuad);
			yield return new WaitForSeconds (speed);
		}
	}
}
