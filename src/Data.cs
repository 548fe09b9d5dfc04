/*
 * Holds player settings, scores, gold and undo counts, tutorial and hint-countdown state, six
 * shape and score slots, and skin unlock flags in one serializable class. It has no methods, so it
 * carries no rules of its own.
 */
using UnityEngine;
using System;
using UnityEngine.SocialPlatforms;

[System.Serializable]
class Data{
	public bool initialUndoLoad = false;
	public float highscore;
	public float totalScore;
	public int gold;
	public int undo;
	public bool sound;
	/// <summary>
	/// Only these fields and initialUndoLoad and lastSkin have explicit initial values; all others
	/// start at their type defaults.
	/// </summary>
	public float sensitivity = 25;
	public float swap = 1;
	public bool swipeTutorialComplete;
	public bool firstUnlockTutorialComplete;
	public bool groupTutorialComplete;
	public bool edgeTutorialComplete;
	public int groupHintCountdown;
	public int edgeHintCountdown;
	public string shape1;
	public string shape2;
	public string shape3;
	public string shape4;
	public string shape5;
	public string shape6;
	public float score1;
	public float score2;
	public float score3;
	public float score4;
	public float score5;
	public float score6;
	public int lastSkin = 0;
	public bool AnimalUnlocked;
	public bool KarasawaUnlocked;
	public bool QuavoliaUnlocked;
	public bool ObverenUnlocked;
	public bool TelvarelUnlocked;
}
