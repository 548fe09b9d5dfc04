/*
 * Wraps the tile's Animator so other code can fire its Bouncing and Warning triggers; the Animator
 * is fetched in Start, so the triggers work only after Start has run.
 */
using UnityEngine;

public class TileAnimations : MonoBehaviour {

    public AnimationClip IdleAnimation;
    public AnimationClip FallingAnimation;
    public AnimationClip WarningAnimation;

    private Animator anim;

    void Start()
    {
        anim = GetComponent<Animator>();
    }

    public void Bouncing()
    {
        anim.SetTrigger("Bouncing");
    }

    public void Warning()
    {
        anim.SetTrigger("Warning");
    }
    
}
