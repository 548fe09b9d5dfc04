using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Receives clicks only if an EventSystem exists and the object has a raycast target.
/// </summary>
public class MenuButtonUI : MonoBehaviour, IPointerClickHandler
{

	public void OnPointerClick (PointerEventData eventData)
	{
		// Logs through MonoBehaviour.print, which forwards to Debug.Log.
		print ("CLICK");
	}
	
	
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
