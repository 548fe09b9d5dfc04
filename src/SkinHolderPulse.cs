/*
 * Shows the pulse image, scales it to three times its size over 0.5 s, fades it out starting after
 * 0.1 s, then waits 0.75 s.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SkinHolderPulse : MonoBehaviour {

    public RectTransform Holder;
    public Image Pulse;

    public IEnumerator PulseHolder()
    {
        Pulse.gameObject.SetActive(true);
        LeanTween.scale(Pulse.rectTransform, new Vector2(3.0f, 3.0f), 0.5f);
        LeanTween.alpha(Pulse.rectTransform, 0.0f, 0.4f).setDelay(0.1f);
        yield return new WaitForSeconds(0.75f);
    }
}
