/*
 * The scene helper scripts, each where its scene places it, running under the stand-in: the home
 * screen's scenery (drifting iceberg, climbing spider and its thread, the notched-screen fit, the
 * Apple-only balloons switched off), the game scene's fog, walls, conveyor belt, pool, machine
 * letters and trails, and the reward book's sorting, fish shadows and toys.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SceneHelperTests
    {
        [Fact]
        public void HelperScriptsRunInTheirScenes()
        {
            Play.Launch();
            // Home: the spider climbs when tapped and drops back, its thread fading in; the iceberg drifts in, then is gone.
            RectTransform iceberg = (RectTransform)Find("Canvas/Home/Iceberg").transform;
            Vector2 icebergStart = iceberg.anchoredPosition;
            Transform spider = Find("Canvas/Home/Spider").transform;
            Image thread = Find("Canvas/Home/Thread").GetComponent<Image>();
            float rest = spider.position.y;
            Assert.False(thread.enabled);
            Play.Frames(1);
            Assert.Contains("Sound SpiderUp", Play.Do("tap Canvas/Home/Spider"));
            Assert.True(spider.position.y > rest);
            Play.Run(1f);
            Assert.Contains("Sound SpiderDown", Host.Output);
            Assert.Equal(rest, spider.position.y, 2);
            Assert.True(thread.enabled && thread.color.a == 1f);
            Assert.NotEqual(icebergStart, iceberg.anchoredPosition);
            Play.Run(9f);
            Assert.True(iceberg.anchoredPosition.x > 0f); // past the origin, on its way to 1000 to the right
            Play.Run(0.5f);
            Assert.True(iceberg == null);
            Assert.False(Find("Canvas/Dashboard/MainMenu/AppleBallons").activeSelf);
            Assert.True(new GameObject("AnyPlatform").AddComponent<DisableForPlatform>().gameObject.activeSelf);

            // The first colour level with a machine: its letters land with a sound.
            AccountManager.Instance.CurrentKid.state.InitGameStateModes();
            AccountManager.Instance.CurrentKid.state.UpdateGameModeState(4, GameModes.Colors);
            EnterGame();
            Play.Run(1f);
            Assert.Contains(Host.Output, line => line.StartsWith("Sound LetterToFloor"));
            Fog fog = Play.Find<Fog>();
            Assert.Equal(fog.fogColor, Shader.GetGlobalColor("_FogColor"));
            Assert.Equal(fog.distanceMax, Shader.GetGlobalFloat("_FogDistanceMax"));
            Assert.Equal(VisibleWidth(), Wall().size.z, 2);

            // The pool hands out its inactive copies again, and a new one while all are in use.
            Transform spark = new GameObject("Spark").transform;
            Transform first = PoolingManager.Instance.Provide(spark), second = PoolingManager.Instance.Provide(spark);
            Assert.True(first != second && first.parent == PoolingManager.Instance.transform);
            first.gameObject.SetActive(false);
            Assert.Same(first, PoolingManager.Instance.Provide(spark));
            PoolingManager.Instance.DeactivateObjectsOfPrefab(spark);
            Assert.False(first.gameObject.activeSelf || second.gameObject.activeSelf);

            // A shape dragged onto the belt is carried along +x; its trail, bunched at rest, shows once stretched.
            Shape shape = Find("Shape(Clone)").GetComponent<Shape>();
            TrailMaterialModifier trail = shape.GetComponentInChildren<TrailMaterialModifier>();
            TrailRenderer line = trail.trailRenderer;
            Assert.True(line == null || line.startColor.a == 0f);
            Play.Do("drag Shape(Clone) GroundOne/ConveyorBelt");
            float dropped = shape.transform.position.x;
            Play.Frames(5);
            Assert.True(shape.transform.position.x > dropped + 0.5f);
            Assert.True(line == null || line.startColor.a == 1f);
            // It pushes at each physics step: in a frame, two steps of 1/60 s or four of 1/120 s give the same speed.
            Rigidbody body = shape.GetComponent<Rigidbody>();
            Vector3 start = Find("GroundOne/ConveyorBelt").transform.position + new Vector3(-2f, 0f, 0f);
            float[] speed = new float[2];
            for (int i = 0; i < 2; i++)
            {
                Time.fixedDeltaTime = 1f / (60 * (i + 1));
                shape.transform.position = start;
                Play.Frames(1);
                shape.transform.position = start;
                body.velocity = Vector3.zero;
                Play.Frames(1);
                speed[i] = body.velocity.x;
            }
            Time.fixedDeltaTime = 0.02f;
            Assert.InRange(speed[1], speed[0] * 0.9f, speed[0] * 1.1f);
            // A copy destroyed on it is let go.
            GameObject copy = Object.Instantiate(shape.gameObject, start, Quaternion.identity);
            Play.Frames(1);
            Object.Destroy(copy);
            Play.Frames(2);
            Assert.DoesNotContain(Host.Output, text => text.StartsWith("MissingReferenceException"));
            // Into a hole of its shape: the trail is left behind, then removed.
            foreach (ObjectiveHole hole in Object.FindObjectsOfType<ObjectiveHole>())
            {
                if (hole.shape == shape.shape && hole.transform.position.y > -1f)
                {
                    shape.transform.position = new Vector3(hole.transform.position.x, shape.transform.position.y, hole.transform.position.z);
                }
            }
            Play.Run(1f);
            Assert.True(trail != null && trail.transform.parent == null);
            Play.Run(5f);
            Assert.True(trail == null);

            // The reward book: sorting, the fish's shadow, then its toys under the book's camera.
            Assert.Equal("Front", Find("RewardBook/PressIndicator").GetComponent<Renderer>().sortingLayerName);
            Transform fish = Find("RewardBook/FeedingMinigame/Fish1").transform, shadow = Find("RewardBook/FeedingMinigame/FishShadow1").transform;
            Assert.Equal(-1, shadow.GetComponent<Renderer>().sortingOrder);
            fish.position += new Vector3(1f, 0f, 1f);
            Play.Frames(1);
            Assert.Equal(fish.position, shadow.position);
            Play.Find<RewardBookManager>().OpenBook();
            Play.Frames(2);
            MultiTouchButton bell = Find("RewardBook/Bell").GetComponent<MultiTouchButton>();
            int heard = 0;
            bell.AddObserverOnClicked(o => heard += 1);
            bell.AddObserverOnClicked(o => heard += 10);
            bell.AddObserverUpComplete(o => heard += 100);
            bell.AddObserverUpComplete(o => heard += 1000);
            Assert.Contains("Sound Bell", Play.Do("tap RewardBook/Bell"));
            Assert.Equal(1111, heard); // every observer hears the tap
            Transform ball = Find("RewardBook/Ball").transform, ice = Find("RewardBook/IceCube").transform, puck = Find("RewardBook/Puck").transform;
            float ground = ball.position.y, top = ground, iceX = ice.position.x, puckX = puck.position.x;
            Play.Do("tap RewardBook/Ball");
            for (int i = 0; i < 10; i++, Play.Frames(1))
            {
                top = Mathf.Max(top, ball.position.y);
            }
            Assert.True(top > ground + 0.1f); // a tap makes it hop
            Play.Do("drag RewardBook/IceCube RewardBook/Ball");
            Assert.True(ice.position.x > iceX + 1f);
            Play.Do("drag RewardBook/Puck RewardBook/Bell");
            Assert.True(puck.position.x < puckX - 1f);

            // A notched wide screen: the home screen fits the safe area, the walls leave margins at the sides.
            Screen.width = 2436;
            Screen.height = 1125;
            try
            {
                Play.Do("tap Canvas/HomeButton");
                Play.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 10);
                Play.Frames(1);
                Assert.Equal(new Vector2(130f / 2436f, 50f / 1125f), ((RectTransform)Find("Canvas/Home").transform).anchorMin);
                EnterGame();
                Assert.InRange(Wall().size.z, 0.7f * VisibleWidth(), 0.9f * VisibleWidth());
            }
            finally
            {
                Screen.width = 1920;
                Screen.height = 1080;
            }
        }

        private static GameObject Find(string path)
        {
            return Player.Commands.Find(path);
        }

        private static void EnterGame()
        {
            Play.Do("tap Canvas/Home/ColorsButton");
            Play.RunUntil(() => SceneManager.GetActiveScene().name == "GameScene", 10);
            Play.Frames(2);
        }

        private static BoxCollider Wall()
        {
            return Find("GroundOne/Wall0").GetComponent<BoxCollider>();
        }

        /// <summary>The width of the ground the main camera sees (fov 40, 14 above it).</summary>
        private static float VisibleWidth()
        {
            return 2f * 14f * Mathf.Tan(20f * Mathf.Deg2Rad) * Camera.main.aspect;
        }
    }
}
