/*
 * Handles animation events. One cross-fades the animator at the event's int index to the state
 * named by its string, over its float duration. The other mirrors a character horizontally.
 */
using UnityEngine;

public class SpineAnimatorController : MonoBehaviour
{
    public Animator[] characterAnimator;
    public GameObject[] character;

    public void AnimateCharacter(AnimationEvent animationEvent)
    {
        if (characterAnimator[animationEvent.intParameter])
        {
            characterAnimator[animationEvent.intParameter].CrossFade(animationEvent.stringParameter, animationEvent.floatParameter);
        }
    }

    public void FlipCharacter(int characterID)
    {
        if (character[characterID])
        {           
            // Negates the x scale rather than setting it, so two calls restore the original
            // facing.
            character[characterID].transform.localScale = new Vector3(-character[characterID].transform.localScale.x, character[characterID].transform.localScale.y, character[characterID].transform.localScale.z);
        }
    }

    public void BreakAction()
    {
        Debug.Break();
    }
}
