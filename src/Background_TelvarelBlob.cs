/*
 * Fires the Animator's Blob trigger at random intervals between minTime and maxTime seconds,
 * adding up frame time in Update and drawing a new interval after each trigger.
 */
using UnityEngine;

public class Background_TelvarelBlob : MonoBehaviour {

	Animator anim;

	public float minTime;
	public float maxTime;

	float targetTime;
	float currentTime;

	void Start () {
		anim = GetComponent <Animator>();

		GetNewTargetTime ();
	}
	
	// Update is called once per frame
	void Update () {
		currentTime += Time.deltaTime;

		if (currentTime >= targetTime) {
			anim.SetTrigger ("Blob");
			GetNewTargetTime ();
		}
	}

	void GetNewTargetTime () {
		currentTime = 0;
		targetTime = Random.Range (minTime, maxTime);

	}
}
