/*
 * Static wrappers over native functions imported from "__Internal", the form used for plugins
 * linked statically into the player. They play a video file and control the audio session state.
 */
using UnityEngine;

public class VideoDisplay
{
	[System.Runtime.InteropServices.DllImport("__Internal")]
	private static extern void _playVideoDisplay(string fileName);

	[System.Runtime.InteropServices.DllImport("__Internal")]
	private static extern void _audioAlwaysOn();

	[System.Runtime.InteropServices.DllImport("__Internal")]
	private static extern bool _getAudioState();

	[System.Runtime.InteropServices.DllImport("__Internal")]
	private static extern void _changeAudioState(bool state);


	/// <summary>
	/// The file name goes to the native side unchanged; no path is resolved here.
	/// </summary>
	public static void Play(string videoToPlay)
	{
		_playVideoDisplay (videoToPlay);
	}

	public static void audioAlwaysOn()
	{
		_audioAlwaysOn ();
	}

	public static void changeAudioState(bool state)
	{
		_changeAudioState (state);
	}

	public static bool getAudioState()
	{
		return false;
	}

}
