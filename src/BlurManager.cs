/*
 * Fades blur in and out on each listed BlurOptimized component: ToBlur enables it and raises
 * blurSize from 0 to 4 over half a second, and FromBlur lowers it back to 0 over the same time,
 * then resets it and disables it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class BlurManager : MonoBehaviour
{
    public BlurOptimized[] blurComponents;

    public void ToBlur()
    {
        foreach (BlurOptimized blurComponent in blurComponents)
        {
            blurComponent.enabled = true;
            StartCoroutine(ToBlurAnim(blurComponent));
        }
    }

    IEnumerator ToBlurAnim(BlurOptimized blurComponent)
    {
        // t counts down from 0.5 s, so t / 0.5 goes from 1 to 0 and the Lerp from 0 to 4; at t =
        // 0.25, blurSize is 2.
        float t = 0.5f;
        while (t > 0)
        {
            float lerp = Mathf.Lerp(4, 0, t / 0.5f);

            blurComponent.blurSize = lerp;

            yield return Yielders.EndOfFrame;
            t -= Time.deltaTime;
        }

        // The loop exits as soon as t drops to 0 or below, before the Lerp reaches 4, so the final
        // size is set explicitly.
        blurComponent.blurSize = 4;
    }

    public void FromBlur()
    {
        foreach (BlurOptimized blurComponent in blurComponents)
        {
            StartCoroutine(FromBlurAnim(blurComponent));
        }
    }

    IEnumerator FromBlurAnim(BlurOptimized blurComponent)
    {
        float t = 0.5f;
        while (t > 0)
        {
            float lerp = Mathf.Lerp(4, 0, t / 0.5f);

            blurComponent.blurSize = 4 - lerp;

            yield return Yielders.EndOfFrame;
            t -= Time.deltaTime;
        }

        blurComponent.downsample = 0;
        blurComponent.blurIterations = 1;
        blurComponent.blurSize = 0;

        yield return Yielders.EndOfFrame;

        blurComponent.enabled = false;
    }
}
