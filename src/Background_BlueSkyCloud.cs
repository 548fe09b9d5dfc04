/*
 * Drifts a UI element without end: each move eases toward a random point inside the min/max X and
 * Y bounds over 1 to 5 seconds.
 */
using UnityEngine;
using System.Collections;

public class Background_BlueSkyCloud : MonoBehaviour {

	public float minX;
	public float maxX;
	public float minY;
	public float maxY;

	RectTransform rt;

	public void Start () {
		rt = GetComponent <RectTransform>();

		StartCoroutine (FloatCloud ());
	}

	IEnumerator FloatCloud () {
		while (true) {
			float time = Random.Range (1f, 5f);
			LeanTween.move (rt, new Vector2 (Random.Range (minX, maxX), Random.Range (minY, maxY)), time).setEase (LeanTweenType.easeOutQuad);
			// Waiting the move's own duration lets each tween finish before the next one starts.
			yield return new WaitForSeconds (time);
		}

	}
}
