using UnityEngine;
using System.Collections;

public class Background_QuavoliaBlink : MonoBehaviour {

	public bool blinking;

	IEnumerator c_Blink;

	/// <summary>
	/// Ignored while any blink runs, including a warning blink, since both set the flag.
	/// </summary>
	public void Blink () {
		if (!blinking) {
			c_Blink = C_Blink ();
			StartCoroutine (c_Blink);
		}
	}

	/// <summary>
	/// Fades in over half a second, holds until two seconds after the start, then starts a
	/// half-second fade out.
	/// </summary>
	IEnumerator C_Blink () {
		blinking = true;
		LeanTween.alpha (gameObject.GetComponent <RectTransform>(), 1f, 0.5f).setEase (LeanTweenType.easeOutQuad);
		yield return new WaitForSeconds (2);
		LeanTween.alpha (gameObject.GetComponent <RectTransform>(), 0f, 0.5f);
		blinking = false;
		c_Blink = null;
	}

	public void WarningBlink () {
		StartCoroutine (C_WarningBlink ());
	}
	/// <summary>
	/// Stops a normal blink first so its late fade-out cannot cut into the warning; five flashes
	/// with random gaps up to 0.2 seconds.
	/// </summary>
	IEnumerator C_WarningBlink () {
		StopBlinking ();
		blinking = true;
		yield return new WaitForSeconds (Random.Range (0f, 0.2f));
		for (int i = 0; i < 5; i++) {
			LeanTween.alpha (gameObject.GetComponent <RectTransform>(), 1f, 0.2f);
			yield return new WaitForSeconds (0.3f);
			LeanTween.alpha (gameObject.GetComponent <RectTransform>(), 0f, 0.2f);
			yield return new WaitForSeconds (Random.Range (0f, 0.2f));
		}
		blinking = false;
	}

	/// <summary>
	/// Only the normal blink coroutine is tracked, so a running warning blink keeps going. A
	/// stopped normal blink clears its flag, so the next Blink can start.
	/// </summary>
	public void StopBlinking () {
		if (c_Blink != null) {
			StopCoroutine (c_Blink);
			c_Blink = null;
			blinking = false;
		}

		LeanTween.alpha (gameObject.GetComponent <RectTransform>(), 0f, 0.2f);
	}
}
