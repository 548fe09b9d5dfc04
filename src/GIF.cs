/*
 * Relays its three public animation calls unchanged to the TutorialAnimation component on its
 * parent transform, which Start looks up once and caches.
 */
using UnityEngine;

public class GIF : MonoBehaviour
{
    TutorialAnimation tutorialAnimation;

    void Start()
    {
        tutorialAnimation = transform.parent.GetComponent<TutorialAnimation>();
    }

    public void AnimationStart()
    {
        tutorialAnimation.AnimationStart();
    }
    public void AnimationTurn()
    {
        tutorialAnimation.AnimationTurn();
    }
    public void AnimationUpdate()
    {
        tutorialAnimation.AnimationUpdate();
    }

}
