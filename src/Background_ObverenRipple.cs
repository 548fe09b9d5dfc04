/*
 * Plays an expanding, fading ring on a UI element. Each ripple snaps to scale 1.23 and alpha 0.85,
 * then grows to 2.8 over 0.5 seconds with SingleRipple or 1.4 seconds without it.
 */
using UnityEngine;
using System.Collections;

public class Background_ObverenRipple : MonoBehaviour {

	public bool SingleRipple;

	GameObject mask;

	bool rippleOn;
	float rippleSpeed;

	bool rippling;

	void Start () {
		mask = transform.parent.gameObject;
	}

	public void ToggleRipple (bool toggle) {
		rippleOn = toggle;

		if (rippleOn) {
			Ripple ();
		}
	}

	public void ToggleDisruptiveRipple () {
		// The rippling flag stops disruptive ripples from overlapping; C_Ripple clears it, after a
		// 4 second wait when rippleOn is set.
		if (!rippling) {
			rippling = true;
			Ripple ();
		}
	}

	public void Ripple () {
		StartCoroutine (C_Ripple ());
	}
	IEnumerator C_Ripple () {
		if (SingleRipple)
			rippleSpeed = 0.5f;
		else
			rippleSpeed = 1.4f;
		LeanTween.scale (gameObject.GetComponent <RectTransform>(), new Vector3 (1.23f, 1.23f, 1.23f), 0f);
		LeanTween.alpha (gameObject.GetComponent <RectTransform>(), 0.85f, 0f);
		LeanTween.scale (gameObject.GetComponent <RectTransform>(), new Vector3 (2.8f, 2.8f, 2.8f), rippleSpeed).setEase (LeanTweenType.easeOutQuad);
		// The fade starts at 90% of the grow time, so for 1.4 seconds it begins at 1.26 and ends
		// at 1.76.
		LeanTween.alpha (gameObject.GetComponent <RectTransform>(), 0f, 0.5f).setDelay (rippleSpeed * 0.9f);
		if (rippleOn)
			yield return new WaitForSeconds (4);
		rippling = false;
	}
}
