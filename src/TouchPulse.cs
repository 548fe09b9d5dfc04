/*
 * Plays a short growing, fading pulse at each touch position and reuses pooled pulse objects.
 * touches and touchesReady are parallel lists. Touch takes the first ready entry or instantiates a
 * new one and marks it busy, and C_Pulse marks it ready again one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TouchPulse : MonoBehaviour
{
    public GameObject TouchPrefab;
    private int touchIndex;
    private List<GameObject> touches = new List<GameObject>();
    private List<bool> touchesReady = new List<bool>();

    public void Touch(Vector2 position)
    {
        // Reset on each call; if it stays at -1, no pooled pulse is free.
        touchIndex = -1;
        if (touches.Count >= 1)
        {
            for (int i = 0; i < touches.Count; i++)
            {
                if (touchesReady[i] == true)
                {
                    touchIndex = i;
                    break;
                }
            }
        }

        if (touchIndex > -1)
        {
            touches[touchIndex].transform.position = position;
            touchesReady[touchIndex] = false;
            Pulse(touches[touchIndex], touchIndex);
        }
        else if (touchIndex == -1)
        {
            GameObject newTouch = Instantiate(TouchPrefab, position, Quaternion.identity);
            newTouch.transform.SetParent(gameObject.transform);
            // The new entry is added as busy, at the same index as its object in touches.
            touchesReady.Add(false);
            touches.Add(newTouch);
            Pulse(newTouch, touches.Count - 1);
        }
    }

    private void Pulse(GameObject pulse, int index)
    {
        StartCoroutine(C_Pulse(pulse, index));
    }

    IEnumerator C_Pulse(GameObject pulse, int index)
    {
        LeanTween.scale(pulse, new Vector3(0f, 0f, 0f), 0f);
        LeanTween.alpha(pulse, 0.75f, 0f);
        LeanTween.scale(pulse, new Vector3(0.85f, 0.85f, 0.85f), 0.15f).setEase(LeanTweenType.easeOutQuad);
        LeanTween.alpha(pulse, 0f, 0.2f).setDelay(0.2f);
        // The one-second wait outlasts the tweens, which end at 0.4 seconds, so a pulse is reused
        // only after it has fully faded.
        yield return new WaitForSeconds(1f);
        touchesReady[index] = true;
    }
}
