/*
 * Serializable container for tower state: action, shape and value lists, a group shape and value
 * list pair with an integer index, and rewind and undo flags. Each list starts empty rather than
 * null.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
class PlayerTower   {
	public List <int> Actions = new List<int>() {};
	public List <Shapes> Shapes = new List<Shapes>() {};
	public List <float> Values = new List<float>() {};
	public bool RewindUsed;
	public List <Shapes> GroupShapes = new List<Shapes>(){};
	public List <float> GroupValues = new List<float>(){};
	public bool UndoAvailable;
	public int GroupIndex;
	public List <ActionsManager.Action> ActionList = new List<ActionsManager.Action> () {};
	public List <int> ActionValues = new List<int> () {};

}
