/*
 * Plays penguin sound clips through SoundManager, with one public method per clip. Each method
 * reads a fixed index from the serialized AudioList. All the methods take no arguments and return
 * nothing, so a caller can trigger a sound by method name alone.
 */
using UnityEngine;

public class PenguinSoundEffects : MonoBehaviour 
{
    [SerializeField]
    private AudioList _penguinSoundEffects;

    /// <summary>
    /// Methods named Loop call PlaySound exactly as the one-shot sounds do; nothing here makes them
    /// repeat.
    /// </summary>
    public void AmbianceLoop()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[0]);
    }

    /// <summary>
    /// Book sounds are split: CloseBook uses index 1 and OpenBook uses index 5.
    /// </summary>
    public void CloseBook()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[1]);
    }

    public void FireworksLoop()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[2]);
    }

    public void FishJumpOutWater()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[3]);
    }

    public void HatFallOnPenguin()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[4]);
    }

    public void OpenBook()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[5]);
    }

    /// <summary>
    /// CatchBall, EatFish, FallBody, JumpScared and Jump use consecutive indices 6 to 10.
    /// </summary>
    public void CatchBall()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[6]);
    }

    public void EatFish()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[7]);
    }

    public void FallBody()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[8]);
    }

    public void JumpScared()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[9]);
    }

    public void Jump()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[10]);
    }

    public void PopOutOfSnowman()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[11]);
    }

    public void PickSnowball()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[12]);
    }

    /// <summary>
    /// Scream1 to Scream7 map to consecutive indices 13 to 19.
    /// </summary>
    public void Scream1()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[13]);
    }

    public void Scream2()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[14]);
    }

    public void Scream3()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[15]);
    }

    public void Scream4()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[16]);
    }

    public void Scream5()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[17]);
    }

    public void Scream6()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[18]);
    }

    public void Scream7()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[19]);
    }

    /// <summary>
    /// SlideLoop and SpinAroundLoop use indices 20 and 21.
    /// </summary>
    public void SlideLoop()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[20]);
    }

    public void SpinAroundLoop()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[21]);
    }

    /// <summary>
    /// SplashWater1 to SplashWater3 use indices 22 to 24.
    /// </summary>
    public void SplashWater1()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[22]);
    }

    public void SplashWater2()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[23]);
    }

    public void SplashWater3()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[24]);
    }

    /// <summary>
    /// Strike, ThrowBall, ThrowSnowball, WalkLoop and SnoringLoop use indices 25 to 29, and IceBing
    /// uses 30.
    /// </summary>
    public void Strike()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[25]);
    }

    public void ThrowBall()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[26]);
    }

    public void ThrowSnowball()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[27]);
    }

    public void WalkLoop()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[28]);
    }

    public void SnoringLoop()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[29]);
    }

    public void IceBing()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[30]);
    }

    /// <summary>
    /// The happy sounds use 31 to 33, the open-mouth sounds 34 to 36 and PenguinNewScream1 to 3 use
    /// 37 to 39, which is the highest index in use.
    /// </summary>
    public void PenguinHappy1()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[31]);
    }

    public void PenguinHappy2()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[32]);
    }

    public void PenguinHappyLoop()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[33]);
    }

    public void PenguinOpenMouth1()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[34]);
    }

    public void PenguinOpenMouth2()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[35]);
    }

    public void PenguinOpenMouth3()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[36]);
    }

    public void PenguinNewScream1()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[37]);
    }

    public void PenguinNewScream2()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[38]);
    }

    public void PenguinNewScream3()
    {
        SoundManager.Instance.PlaySound(_penguinSoundEffects.audios[39]);
    }
}
