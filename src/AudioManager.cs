/*
 * Plays the game's music and sound effects through two AudioSource components on one object. Awake
 * takes the first as the background source, which ToggleBackground switches, and the second for
 * effects. Each Play method plays its clip as a one-shot at volume 0.9 only while
 * SettingsManager.SoundOn is set, a flag the background toggle does not check. PlayMerge first
 * waits the given number of seconds in a coroutine.
 */
using UnityEngine;
using System.Collections;

public class AudioManager : MonoBehaviour {

	AudioSource source;
	AudioSource sound;

	public AudioClip Background;

	public AudioClip PlayButton;
	public AudioClip GameStart;
	public AudioClip TileLanded;
	public AudioClip Merge;
	public AudioClip GroupStart;
	public AudioClip GroupCreated;
	public AudioClip GroupExists;
	public AudioClip GroupSelection;
	public AudioClip Rewind;
	public AudioClip EdgeSwipe;

	float volumeScale = 0.9f;

	void Awake () {
		// Component order decides which source plays music and which plays effects; with fewer
		// than two AudioSource components the indexing below throws.
		AudioSource[] sources = GetComponents <AudioSource>();
		source = sources [0];
		sound = sources [1];
	}

	public void ToggleBackground (bool on) {
		if (on) {
			source.Play ();
		} else {
			source.Stop ();
		}
	}

	public void PlayPlayButton () {
		if (SettingsManager.SoundOn)
			sound.PlayOneShot (PlayButton, volumeScale);
	}

	public void PlayGameStart () {
		if (SettingsManager.SoundOn)
			sound.PlayOneShot (GameStart, volumeScale);
	}

	public void PlayTileLanded () {
		if (SettingsManager.SoundOn)
			sound.PlayOneShot (TileLanded, volumeScale);
	}

	public void PlayMerge (float time) {
		StartCoroutine (C_PlayMerge (time));
	}
	IEnumerator C_PlayMerge(float time) {
		yield return new WaitForSeconds (time);
		// SoundOn is read after the delay, so a change to the setting during the wait still
		// applies.
		if (SettingsManager.SoundOn)
			sound.PlayOneShot (Merge, volumeScale);
	}

	public void PlayGroupStart () {
		if (SettingsManager.SoundOn)
			sound.PlayOneShot (GroupStart, volumeScale);
	}

	public void PlayGroupCreated () {
		if (SettingsManager.SoundOn)
			sound.PlayOneShot (GroupCreated, volumeScale);
	}

	public void PlayGroupExists () {
		if (SettingsManager.SoundOn)
			sound.PlayOneShot (GroupExists, volumeScale);
	}

	public void PlayGroupSelection () {
		if (SettingsManager.SoundOn)
			sound.PlayOneShot (GroupSelection, volumeScale);
	}

	public void PlayEdgeSwipe () {
		if (SettingsManager.SoundOn)
			sound.PlayOneShot (EdgeSwipe, volumeScale);
	}

	public void PlayRewind () {
		if (SettingsManager.SoundOn)
			sound.PlayOneShot (Rewind, volumeScale);
	}
}
