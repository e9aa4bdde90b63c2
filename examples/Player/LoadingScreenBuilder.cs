/*
 * The first scene. It holds what the game keeps across scenes (game mode, purchase, sound
 * dispatch and playback: each keeps itself with DontDestroyOnLoad) and the intro: the movie, the
 * account fetch, then MainMenu (LoadingScreenTallavanVideoController).
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Player.Build;

namespace Player
{
    public static class LoadingScreenBuilder
    {
        /// <summary>
        /// The camera, the event system and the four managers are created with a null parent, so
        /// they sit at the scene root. Only the UI hangs under the canvas. SoundManager is the only
        /// manager that also gets an AudioSource on its object.
        /// </summary>
        public static void Build()
        {
            GameObject camera = Go("MainCamera", null, typeof(Camera), typeof(AudioListener));
            // Camera.main finds a camera only through this tag. Without it, Camera.main returns
            // null in this scene.
            camera.tag = "MainCamera";
            Go("EventSystem", null, typeof(EventSystem));

            Go("GameModeStateManager", null, typeof(GameModeStateManager));
            Go("FullVersionIAP", null, typeof(FullVersionIAP));
            // The clip counts are fixed here: three explosion clips, two each for the colour and
            // shape transformations, and three per ground type for floor collisions and drag.
            // PerGround builds the per-ground lists.
            Set(Go("AudioDispatcher", null, typeof(AudioDispatcher)).GetComponent<AudioDispatcher>(),
                "floorCollisionSFXAudioLists", PerGround("FloorCollision"),
                "dragSFXAudioListByFloorTypes", PerGround("Drag"),
                "explosionClips", ClipList("Explosion", 3),
                "colorTransformationClips", ClipList("ColorTransformation", 2),
                "shapeTransformationClips", ClipList("ShapeTransformation", 2));
            Set(Go("SoundManager", null, typeof(AudioSource), typeof(SoundManager)).GetComponent<SoundManager>(),
                "successClip", Clip("Success"), "failureClip", Clip("Failure"));

            GameObject canvas = Ui("Canvas", null, 960f, 540f, 1920f, 1080f, typeof(Canvas));
            canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            GameObject intro = Ui("Intro", canvas.transform, 0f, 0f, 1920f, 1080f, typeof(LoadingScreenTallavanVideoController));
            GameObject content = Ui("Content", intro.transform, 0f, 0f, 1920f, 1080f, typeof(Image));
            Label("Loading", content.transform, "loading", 0f, -300f);
        }

        /// <summary>One AudioList per GroundTypes value, in its order.</summary>
        private static AudioList[] PerGround(string prefix)
        {
            // Each list is stored at the enum value cast to int, so GroundTypes must run 0, 1, 2
            // with no gaps. A value at or past grounds.Length throws IndexOutOfRangeException, and
            // two members sharing one value fill the same slot and leave another null. For a
            // member named Ice, the prefix "Drag" gives a three-clip list named "DragIce".
            Array grounds = Enum.GetValues(typeof(GroundTypes));
            AudioList[] lists = new AudioList[grounds.Length];
            foreach (GroundTypes ground in grounds)
            {
                lists[(int)ground] = ClipList(prefix + ground, 3);
            }
            return lists;
        }
    }
}
