/*
 * Builds the GameScene in code, as its scene file held it: the main camera looking straight down
 * at two grounds (each with its side walls), the game manager with its factory, grid, practice
 * levels, machine tutorial and reward book, the touch input, the prefabs the factory clones
 * (shape, hole, colour and shape machines, ground trails, help arrow), the reward book with its
 * penguin minigames and the in-game interface with the paywall. The clips' animation events are
 * Animator clip events. Art is blank placeholders.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using static Player.Build;

namespace Player
{
    public static class GameSceneBuilder
    {
        private const float CameraHeight = 14f;
        private const float FieldOfView = 40f;
        private const float SectionWidth = 1.3f;

        // The book's pages lie far off the play field, under their own camera.
        private static readonly Vector3 BookPosition = new Vector3(1000f, 0f, 0f);

        // The clip each PenguinSoundEffects method plays, in the order of its list.
        private static readonly string[] PenguinClips = ("AmbianceLoop CloseBook FireworksLoop FishJumpOutWater HatFallOnPenguin OpenBook CatchBall EatFish FallBody JumpScared " +
            "Jump PopOutOfSnowman PickSnowball Scream1 Scream2 Scream3 Scream4 Scream5 Scream6 Scream7 SlideLoop SpinAroundLoop SplashWater1 SplashWater2 SplashWater3 Strike " +
            "ThrowBall ThrowSnowball WalkLoop SnoringLoop IceBing PenguinHappy1 PenguinHappy2 PenguinHappyLoop PenguinOpenMouth1 PenguinOpenMouth2 PenguinOpenMouth3 " +
            "PenguinNewScream1 PenguinNewScream2 PenguinNewScream3").Split(' ');

        public static void Build()
        {
            Camera mainCamera = MainCamera();
            Fog fog = Go("Fog", null, typeof(Fog)).GetComponent<Fog>();
            Set(fog, "shadowColor", new Color(0f, 0f, 0f, 0.3f), "fogColor", new Color(0.8f, 0.9f, 1f, 1f), "distanceMin", 14f, "distanceMax", 40f);

            // The grounds: the play field seen by the camera, the next one waiting below it.
            float halfHeight = CameraHeight * Mathf.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfWidth = halfHeight * Screen.width / Screen.height;
            GameObject groundOne = Ground("GroundOne", 0f, halfHeight, halfWidth);
            GameObject groundTwo = Ground("GroundTwo", -18f, halfHeight, halfWidth);
            // A conveyor belt on the upper half of the play field's right edge, beside the grid's last column, carrying a shape put on it down the screen (+x).
            BoxCollider belt = Part("ConveyorBelt", groundOne.transform.parent.gameObject, new Vector3(-halfHeight / 2f, 0.5f, halfWidth - 1.5f), typeof(BoxCollider), typeof(ConveyorBelt)).GetComponent<BoxCollider>();
            belt.isTrigger = true;
            belt.size = new Vector3(halfHeight, 1f, 1.5f);

            MultiTouchInputManager input = Go("TouchInput", null, typeof(MultiTouchInputManager)).GetComponent<MultiTouchInputManager>();
            input.support3DColliders = true;
            input.perspectiveTouchPlane = groundOne;

            GameObject manager = Go("GameManager", null, typeof(ShapeFactory), typeof(GameObjectGrid), typeof(PoolingManager), typeof(PracticeModeManager),
                typeof(RewardBookManager), typeof(MachineTutorialManager), typeof(ShapeAndColorGameManager));
            GameObject arrow = HelpArrow();
            Set(manager.GetComponent<ShapeAndColorGameManager>(),
                "mainCamera", mainCamera, "cameraLevelMovementTime", 3f, "allGroundInformations", GroundInformations(),
                "blackboard169Mesh", MeshArt("Chalkboard169"), "helpArrowPrefab", arrow,
                "raycastLayerMaskForSpawning", (LayerMask)(1 << Scenes.GroundLayer),
                "colorLevelList", Resources.Load<LevelList>("Levels/ColorLevels"),
                "shapeLevelList", Resources.Load<LevelList>("Levels/ShapeLevels"),
                "tunnelLevelList", Resources.Load<LevelList>("Levels/TunnelLevels"),
                "groundOne", groundOne, "groundTwo", groundTwo,
                "groundOneHoleMaskMaterial", MaterialArt("GroundOneHoleMask"), "groundTwoHoleMaskMaterial", MaterialArt("GroundTwoHoleMask"));
            Set(manager.GetComponent<PracticeModeManager>(), "practiceLevelList", Resources.Load<LevelList>("Levels/PracticeLevels"));
            Set(manager.GetComponent<MachineTutorialManager>(), "tutorialArrowPrefab", arrow);

            string[] shapes = Enum.GetNames(typeof(ShapeType));
            Set(manager.GetComponent<ShapeFactory>(),
                "shapePrefab", ShapePrefab(), "holePrefab", HolePrefab(),
                "colorMachinePrefab", MachinePrefab(true), "shapeMachinePrefab", MachinePrefab(false),
                "shapeMeshes", Meshes(shapes, ""), "shapeColliderMeshes", Meshes(shapes, "Collider"),
                "baseShapeMaterials", new[] { MaterialArt("ShapeBase") }, "baseHoleMaterials", new[] { MaterialArt("HoleBase") },
                "holeMeshes", Meshes(shapes, "Hole"), "holeMaskMeshes", Meshes(shapes, "HoleMask"),
                "shapeMachineSymbols", Sprites(shapes, "Symbol"), "shapeMachineSymbolsLit", Sprites(shapes, "SymbolLit"));

            RewardBook(manager.GetComponent<RewardBookManager>(), mainCamera, input);
            Interface(mainCamera.GetComponent<BlurOptimized>());
        }

        private static Camera MainCamera()
        {
            GameObject go = Go("MainCamera", null, typeof(Camera), typeof(AudioListener), typeof(BlurOptimized));
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0f, CameraHeight, 0f);
            // Straight down; the screen's top is the ground's -x side, its right the +z side.
            go.transform.eulerAngles = new Vector3(90f, 270f, 0f);
            Camera camera = go.GetComponent<Camera>();
            camera.fieldOfView = FieldOfView;
            go.GetComponent<BlurOptimized>().enabled = false;
            return camera;
        }

        /// <summary>A ground root with its tagged ground (mesh, renderer, box) and four walls, sized as GroundColliderManager sizes them.</summary>
        private static GameObject Ground(string name, float y, float halfHeight, float halfWidth)
        {
            GameObject root = Go(name, null, typeof(GroundColliderManager));
            root.transform.position = new Vector3(0f, y, 0f);
            GameObject ground = Go("Ground", root.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
            ground.tag = "Ground";
            ground.layer = Scenes.GroundLayer;
            ground.GetComponent<MeshFilter>().mesh = MeshArt("Ground");
            ground.GetComponent<MeshRenderer>().materials = new[] { MaterialArt("Ground") };
            BoxCollider box = ground.GetComponent<BoxCollider>();
            box.center = new Vector3(0f, -0.05f, 0f);
            box.size = new Vector3(2f * halfHeight - 1f, 0.1f, 2f * halfWidth - 1f);

            BoxCollider[] walls = new BoxCollider[4];
            Vector3[] centers = { new Vector3(halfHeight + 0.25f, 3f, 0f), new Vector3(0f, 3f, -halfWidth), new Vector3(-halfHeight - 0.25f, 3f, 0f), new Vector3(0f, 3f, halfWidth) };
            for (int i = 0; i < 4; i++)
            {
                walls[i] = Go("Wall" + i, root.transform, typeof(BoxCollider)).GetComponent<BoxCollider>();
                walls[i].center = centers[i];
                walls[i].size = i % 2 == 0 ? new Vector3(1f, 6f, 2f * halfWidth) : new Vector3(2f * halfHeight, 6f, 1f);
            }
            Set(root.GetComponent<GroundColliderManager>(), "groundCollider", box, "sideColliders", walls);
            return ground;
        }

        /// <summary>One GroundInformation per GroundTypes, in the enum's order, each with its trail prefab.</summary>
        private static GroundInformation[] GroundInformations()
        {
            GroundTypes[] types = (GroundTypes[])Enum.GetValues(typeof(GroundTypes));
            GroundInformation[] infos = new GroundInformation[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                infos[i] = ScriptableObject.CreateInstance<GroundInformation>();
                infos[i].name = types[i].ToString();
                infos[i].groundType = types[i];
                infos[i].groundMaterial = MaterialArt("Ground" + types[i]);
                infos[i].groundMesh = MeshArt("Ground" + types[i]);
                infos[i].trailType = TrailPrefab(types[i]);
                infos[i].shadowColor = new Color(0f, 0f, 0f, 0.25f);
            }
            return infos;
        }

        /// <summary>A shape's trail on one ground: a TrailRenderer (the chalkboard's is a Pigeon Coop trail); dirt and grass throw particles.</summary>
        private static GameObject TrailPrefab(GroundTypes type)
        {
            GameObject go = Prefab("Trail" + type, typeof(TrailMaterialModifier), typeof(UnusedTrailRemover));
            TrailMaterialModifier modifier = go.GetComponent<TrailMaterialModifier>();
            Set(modifier, "trailMaterial", MaterialArt("Trail" + type));
            if (type == GroundTypes.Chalkboard)
            {
                modifier.pigeonTrailRenderer = go.AddComponent<PigeonCoopToolkit.Effects.Trails.Trail>();
            }
            else
            {
                modifier.trailRenderer = go.AddComponent<TrailRenderer>();
            }
            if (type == GroundTypes.Dirt || type == GroundTypes.Grass)
            {
                go.tag = "TrailWithParticles";
                Go("Particles", go.transform, typeof(ParticleSystem));
            }
            return go;
        }

        private static GameObject ShapePrefab()
        {
            GameObject go = Prefab("Shape", typeof(Rigidbody), typeof(MeshCollider), typeof(AudioSource), typeof(Shape));
            go.tag = "Shape";
            go.layer = Scenes.ShapeCollisionLayer;
            Rigidbody body = go.GetComponent<Rigidbody>();
            body.constraints = RigidbodyConstraints.FreezeRotation;
            MeshCollider collider = go.GetComponent<MeshCollider>();
            collider.convex = true;
            collider.sharedMesh = MeshArt("SquareCollider");
            AudioSource drag = go.GetComponent<AudioSource>();
            drag.loop = true;

            GameObject mesh = Part("Mesh", go, Vector3.zero, typeof(MeshFilter), typeof(MeshRenderer), typeof(Animator));
            mesh.GetComponent<MeshRenderer>().materials = new[] { MaterialArt("ShapeBase") };
            GameObject previous = Off(Part("PreviousMesh", go, Vector3.zero, typeof(MeshFilter), typeof(MeshRenderer)));
            previous.GetComponent<MeshRenderer>().materials = new[] { MaterialArt("ShapeBase") };
            // The box Shape.SetShapeBoxBounds sizes: a trigger on a layer that meets nothing.
            GameObject bounds = Part("BoxBounds", go, Vector3.zero, typeof(BoxCollider));
            bounds.layer = Scenes.ShapeBoundsLayer;
            bounds.GetComponent<BoxCollider>().isTrigger = true;
            // Stars and hearts collide through these (their mesh collider becomes a trigger), kept inside the mesh box so the trigger meets an obstacle first.
            GameObject star = Off(Part("StarColliders", go, Vector3.zero));
            GameObject heart = Off(Part("HeartColliders", go, Vector3.zero));
            for (int i = 0; i < 2; i++)
            {
                Part("Collider" + i, star, Vector3.zero, typeof(BoxCollider)).GetComponent<BoxCollider>().size = i == 0 ? new Vector3(0.8f, 1f, 0.4f) : new Vector3(0.4f, 1f, 0.8f);
                Part("Collider" + i, heart, new Vector3(0f, 0f, i * 0.3f - 0.15f), typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(0.8f, 1f, 0.5f);
            }

            Set(go.GetComponent<Shape>(), "rigidBody", body, "dragAudioSource", drag,
                "shapeMeshFilter", mesh.GetComponent<MeshFilter>(), "shapeMeshRenderer", mesh.GetComponent<MeshRenderer>(),
                "previousShapeMeshFilter", previous.GetComponent<MeshFilter>(), "previousShapeMeshRenderer", previous.GetComponent<MeshRenderer>(),
                "shapeAnimationController", mesh.GetComponent<Animator>(), "shapeBoxBounds", bounds.GetComponent<BoxCollider>(),
                "starCompoundColliders", star, "heartCompoundColliders", heart,
                "explosionShapePulse", Particles("ExplosionPulse", go, false), "bounceEffect", Particles("BounceEffect", go, true),
                "morphEffect", Particles("MorphEffect", go, true));
            return go;
        }

        private static GameObject HolePrefab()
        {
            GameObject go = Prefab("Hole", typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(ObjectiveHole));
            go.tag = "Hole";
            go.GetComponent<MeshRenderer>().materials = new[] { MaterialArt("HoleBase") };
            BoxCollider trigger = go.GetComponent<BoxCollider>();
            trigger.isTrigger = true;
            // Low, so that a finger over a shape above the hole picks the shape.
            trigger.center = new Vector3(0f, 0.25f, 0f);
            trigger.size = new Vector3(1f, 0.5f, 1f);
            GameObject mask = Part("Mask", go, Vector3.zero, typeof(MeshFilter), typeof(MeshRenderer));
            mask.GetComponent<MeshRenderer>().materials = new[] { MaterialArt("HoleMask") };
            Set(go.GetComponent<ObjectiveHole>(), "holeMeshFilter", go.GetComponent<MeshFilter>(),
                "maskMeshFilter", mask.GetComponent<MeshFilter>(), "maskMeshGameObject", mask);
            return go;
        }

        /// <summary>A colour or shape machine: three sections in a row, each a box that shapes bump into, under a trigger box giving the machine's size.</summary>
        private static GameObject MachinePrefab(bool color)
        {
            GameObject go = Prefab(color ? "ColorMachine" : "ShapeMachine", typeof(BoxCollider), color ? typeof(ColorMachine) : typeof(ShapeMachine));
            go.tag = "Machine";
            BoxCollider box = go.GetComponent<BoxCollider>();
            box.isTrigger = true;
            box.center = new Vector3(0f, 0.25f, 0f);
            box.size = new Vector3(3f * SectionWidth, 0.5f, 1f);

            GameObject[] sections = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                sections[i] = Part("Section" + (i + 1), go, new Vector3((i - 1f) * SectionWidth, 0f, 0f), typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider),
                    color ? typeof(ColorMachineSection) : typeof(ShapeMachineTransformer));
                sections[i].tag = "Machine";
                sections[i].GetComponent<MeshRenderer>().materials = new[] { MaterialArt(color ? "ColorSection" : "ShapeSection") };
                BoxCollider sectionBox = sections[i].GetComponent<BoxCollider>();
                // Narrower than a shape and 0.6 apart, so that a shape pushed in anywhere within the 0.4 a drag
                // stops short of its finger touches that section alone, and one pushed between two touches both;
                // a little lower, so that a finger on a shape touching it picks the shape.
                sectionBox.center = new Vector3(0f, 0.45f, 0f);
                sectionBox.size = new Vector3(SectionWidth - 0.6f, 0.9f, 1f);
            }
            if (color)
            {
                // The first two sections mix their colours (the levels put red and yellow there) into orange.
                for (int i = 0; i < 3; i++)
                {
                    ColorMachineSection section = sections[i].GetComponent<ColorMachineSection>();
                    section.isMixableSection = i < 2;
                    section.mixedColor = ShapeColor.Orange;
                    Set(section, "otherMixableSection", sections[i == 0 ? 1 : 0].GetComponent<ColorMachineSection>());
                }
                Set(go.GetComponent<ColorMachine>(), "firstSection", sections[0].GetComponent<ColorMachineSection>(),
                    "secondSection", sections[1].GetComponent<ColorMachineSection>(), "thirdSection", sections[2].GetComponent<ColorMachineSection>());
            }
            else
            {
                ShapeMachineTransformer[] transformers = new ShapeMachineTransformer[3];
                for (int i = 0; i < 3; i++)
                {
                    transformers[i] = sections[i].GetComponent<ShapeMachineTransformer>();
                    transformers[i].shapeSymbol = Part("Symbol", sections[i], new Vector3(0f, 1.01f, 0f), typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
                    transformers[i].sectionRenderer = sections[i].GetComponent<MeshRenderer>();
                }
                Set(go.GetComponent<ShapeMachine>(), "transformationSections", transformers);
            }
            // The letters standing on the machine: their entry clip drops them, and they sound as they land.
            GameObject letters = Part("Letters", go, new Vector3(0f, 1f, 0f), typeof(Animator), typeof(FallingLetterSounds));
            letters.GetComponent<FallingLetterSounds>().letterToFloorCollisionSounds = ClipList("LetterToFloor", 3);
            Events(letters.GetComponent<Animator>(), "", "PlayCollisionSound", 0.5f);
            return go;
        }

        private static GameObject HelpArrow()
        {
            GameObject go = Prefab("HelpArrow", typeof(MeshFilter), typeof(MeshRenderer), typeof(HelpingArrow));
            Material material = MaterialArt("HelpArrow");
            go.GetComponent<MeshRenderer>().materials = new[] { material };
            SpriteRenderer shadow = Part("Shadow", go, new Vector3(0f, -0.5f, 0f), typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            shadow.sprite = SpriteArt("HelpArrowShadow");
            shadow.color = new Color(0f, 0f, 0f, 0.2f);
            Set(go.GetComponent<HelpingArrow>(), "arrowMaterial", material, "arrowShadowRenderer", shadow);
            return go;
        }

        /// <summary>
        /// The reward book and its minigames. The book starts active, so that every minigame runs its
        /// Start (their music sources) before RewardBookManager first opens it.
        /// </summary>
        private static void RewardBook(RewardBookManager manager, Camera mainCamera, MultiTouchInputManager input)
        {
            GameObject cameraObject = Go("BookCamera", null, typeof(Camera));
            cameraObject.transform.position = BookPosition + new Vector3(0f, CameraHeight, 0f);
            cameraObject.transform.eulerAngles = new Vector3(90f, 0f, 0f);
            Camera bookCamera = cameraObject.GetComponent<Camera>();
            bookCamera.fieldOfView = FieldOfView;

            AudioList sounds = ScriptableObject.CreateInstance<AudioList>();
            sounds.name = "PenguinSoundEffects";
            foreach (string clip in PenguinClips)
            {
                sounds.audios.Add(Clip(clip));
            }

            GameObject book = Go("RewardBook", null, typeof(Animator), typeof(PenguinSoundEffects));
            book.transform.position = BookPosition;
            Set(book.GetComponent<PenguinSoundEffects>(), "_penguinSoundEffects", sounds);
            Events(book.GetComponent<Animator>(), "Open Book", "OpenBook", 0.1f, "Close Book", "CloseBook", 0.1f);
            GameObject indicator = Part("PressIndicator", book, new Vector3(0f, 0.5f, -3f), typeof(SpriteRenderer), typeof(SetFrontLayer));
            indicator.GetComponent<SetFrontLayer>().onFrontLayer = true;
            Toys(book, bookCamera);

            // Slide: the sliding penguin, once tapped, slides into the sleeping one, which falls in the water.
            SlideMinigameController slide = (SlideMinigameController)Minigame("SlideMinigame", book, typeof(SlideMinigameController));
            slide.slidingPenguin = Penguin("SlidingPenguin", slide.gameObject, new Vector3(-5f, 0f, 0f), sounds,
                "Idle", "WalkLoop", 0.2f, "Slide", "SlideLoop", 0.1f, "Slide", "MinigameControllerEvent", 1.5f);
            slide.sleepingPenguin = Penguin("SleepingPenguin", slide.gameObject, new Vector3(4f, 0f, 0f), sounds,
                "Sleep", "SnoringLoop", 0.5f, "HitOffPlatform", "Scream1", 0.1f, "HitOffPlatform", "SplashWater1", 1f,
                "HitOffPlatform", "MinigameControllerEvent", 2f);

            // Feeding: a fish dragged onto a penguin and let go puts it to sleep.
            FeedingMinigameController feeding = (FeedingMinigameController)Minigame("FeedingMinigame", book, typeof(FeedingMinigameController));
            PenguinTouch[] penguins = new PenguinTouch[3];
            feeding.allFish = new FeedingFish[3];
            feeding.allFishInitialTransform = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                penguins[i] = Penguin("Penguin" + (i + 1), feeding.gameObject, new Vector3(5f * i - 5f, 0f, 1.5f), sounds,
                    "StartHungryHungry", "PenguinOpenMouth" + (i + 1), 0f, "Sleep", "EatFish", 0.1f, "Sleep", "SnoringLoop", 1f);
                Vector3 fishPosition = new Vector3(5f * i - 5f, 1f, -3f);
                GameObject fish = Part("Fish" + (i + 1), feeding.gameObject, fishPosition, typeof(BoxCollider), typeof(Rigidbody), typeof(Animator), typeof(FeedingFish));
                fish.GetComponent<BoxCollider>().isTrigger = true;
                fish.GetComponent<Rigidbody>().isKinematic = true;
                fish.GetComponent<Rigidbody>().useGravity = false;
                feeding.allFish[i] = fish.GetComponent<FeedingFish>();
                feeding.allFish[i].forceCamera = bookCamera;
                feeding.allFishInitialTransform[i] = Part("FishStart" + (i + 1), feeding.gameObject, fishPosition).transform;
                GameObject shadow = Part("FishShadow" + (i + 1), feeding.gameObject, fishPosition, typeof(SpriteRenderer), typeof(FollowFish), typeof(SetSortingLayerAndOrder));
                shadow.GetComponent<FollowFish>().Followed = fish.transform;
                // Drawn under the fish.
                Set(shadow.GetComponent<SetSortingLayerAndOrder>(), "sortingLayerName", "Default", "sortingOrder", -1);
            }
            feeding.penguinOne = penguins[0];
            feeding.penguinTwo = penguins[1];
            feeding.penguinThree = penguins[2];

            // Animated: a touch (or five seconds) starts the scene; its last event ends the sequence.
            AbstractMinigameController animated = Minigame("AnimatedMinigame", book, typeof(AnimatedMinigameController),
                typeof(Animator), typeof(PenguinSoundEffects), typeof(SpineAnimatorController));
            Characters(animated.gameObject, sounds, "Start", "Jump", 0.3f, "Start", "ThrowSnowball", 1.5f, "Start", "FlipCharacter", 2.5f, "Start", "PenguinHappy1", 3f,
                "Start", "EndMinigameSequence", 5f);

            // Final penguins, after a category's last level: a touch starts the fireworks; the end completes the category.
            FinalPenguinsController final = (FinalPenguinsController)Minigame("FinalPenguins", book, typeof(FinalPenguinsController),
                typeof(Animator), typeof(PenguinSoundEffects));
            Characters(final.gameObject, sounds, "Start", "FireworksLoop", 0.5f, "Start", "PenguinHappyLoop", 1f, "Start", "EndMinigameSequence", 6f);
            AudioSource fireworks = Part("Fireworks", final.gameObject, Vector3.zero, typeof(AudioSource)).GetComponent<AudioSource>();
            fireworks.clip = Clip("Fireworks");
            final.wideScreenIcebergs = new[] { Part("WideIceberg1", final.gameObject, new Vector3(-7f, 0f, 0f)), Part("WideIceberg2", final.gameObject, new Vector3(7f, 0f, 0f)) };
            final.smallScreenIcebergs = new[] { Part("SmallIceberg1", final.gameObject, new Vector3(-5f, 0f, 0f)), Part("SmallIceberg2", final.gameObject, new Vector3(5f, 0f, 0f)) };
            final.otherWater = Part("OtherWater", final.gameObject, new Vector3(0f, -0.5f, 0f), typeof(MeshRenderer));
            Set(final, "fireworkAudioSource", fireworks, "minigameAnimator", final.GetComponent<Animator>());

            manager.rewardMinigameBook = book;
            manager.bookAnimator = book.GetComponent<Animator>();
            Set(manager, "mainCamera", mainCamera, "bookCamera", bookCamera, "sceneMultiTouchManager", input,
                "minigameControllers", new AbstractMinigameController[] { slide, feeding, animated },
                "evangelionEndingButWithPenguins", final, "firstMinigamePressIndicator", indicator);
        }

        /// <summary>
        /// Toys at the page's edges, on every page: a bell that rings when tapped, an ice cube that follows the finger,
        /// a ball that hops when tapped and is flung when dragged, a puck pushed along the page. The page is the ball's floor.
        /// </summary>
        private static void Toys(GameObject book, Camera bookCamera)
        {
            BoxCollider page = book.AddComponent<BoxCollider>();
            page.center = new Vector3(0f, -1.5f, 0f);
            page.size = new Vector3(20f, 1f, 12f);
            // The ice cube follows the finger in the plane z = 0 (its script drags in x and y, a flat scene's plane).
            Type[] scripts = { typeof(MultiTouchButtonPlayAudio), typeof(MultiTouchPhysic3DDragableObject), typeof(MultiTouchDragableObject), typeof(MultiTouchPhysic2DDragableObject) };
            string[] names = { "Bell", "Ball", "IceCube", "Puck" };
            for (int i = 0; i < 4; i++)
            {
                GameObject toy = Part(names[i], book, new Vector3(i % 2 == 0 ? -8f : 8f, 0f, i < 2 ? 4f : 0f), typeof(BoxCollider), scripts[i]);
                toy.GetComponent<MultiTouchObject>().forceCamera = bookCamera;
            }
            book.GetComponentInChildren<MultiTouchButtonPlayAudio>().tabClips = Clips("Bell", 2);
            book.GetComponentInChildren<Rigidbody2D>().gravityScale = 0f;
        }

        /// <summary>A minigame page: its controller with its music, water ambiance, the sounds it switches on and its start button.</summary>
        private static AbstractMinigameController Minigame(string name, GameObject book, Type controllerType, params Type[] more)
        {
            Type[] types = new Type[more.Length + 2];
            types[0] = typeof(AudioSource);
            more.CopyTo(types, 1);
            types[types.Length - 1] = controllerType;
            GameObject go = Part(name, book, Vector3.zero, types);
            // The page's music plays as long as the page is open, until the book's close fades it out.
            go.GetComponent<AudioSource>().clip = Clip(name + "Music");
            go.GetComponent<AudioSource>().loop = true;
            AudioSource ambiance = Part("WaterAmbiance", go, Vector3.zero, typeof(AudioSource)).GetComponent<AudioSource>();
            ambiance.clip = Clip("WaterAmbiance");
            ambiance.loop = true;
            GameObject waves = Off(Part("Waves", go, Vector3.zero, typeof(AudioSource)));
            waves.GetComponent<AudioSource>().clip = Clip("Waves");
            Animator startButton = Part("StartButton", go, new Vector3(0f, 0.5f, -4f), typeof(SpriteRenderer), typeof(Animator)).GetComponent<Animator>();
            return Set((AbstractMinigameController)go.GetComponent(controllerType), "startButtonAnimator", startButton,
                "otherAudioSourcesObjectsToActivate", new[] { waves }, "ambianceWaterSound", ambiance);
        }

        /// <summary>A penguin to touch: box, animator, sounds and sleep particles, with its clips' events.</summary>
        private static PenguinTouch Penguin(string name, GameObject page, Vector3 position, AudioList sounds, params object[] events)
        {
            GameObject go = Part(name, page, position, typeof(BoxCollider), typeof(Animator), typeof(PenguinSoundEffects), typeof(PenguinTouch));
            go.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
            Set(go.GetComponent<PenguinSoundEffects>(), "_penguinSoundEffects", sounds);
            Events(go.GetComponent<Animator>(), events);
            PenguinTouch penguin = go.GetComponent<PenguinTouch>();
            penguin.sleepParticles = Particles("SleepParticles", go, true);
            return penguin;
        }

        /// <summary>An animated page's sounds and events, with the penguins its SpineAnimatorController may drive.</summary>
        private static void Characters(GameObject page, AudioList sounds, params object[] events)
        {
            Set(page.GetComponent<PenguinSoundEffects>(), "_penguinSoundEffects", sounds);
            Events(page.GetComponent<Animator>(), events);
            SpineAnimatorController spine = page.GetComponent<SpineAnimatorController>();
            GameObject[] characters = new GameObject[2];
            for (int i = 0; i < characters.Length; i++)
            {
                characters[i] = Part("Character" + (i + 1), page, new Vector3(4f * i - 2f, 0f, 0f), typeof(SpriteRenderer), typeof(Animator));
            }
            if (spine != null)
            {
                spine.character = characters;
                spine.characterAnimator = Array.ConvertAll(characters, c => c.GetComponent<Animator>());
            }
        }

        /// <summary>The in-game interface: home button, level text, the paywall with its grown-up gate, and the wait-for-purchase panel.</summary>
        private static void Interface(BlurOptimized blur)
        {
            GameObject canvas = Ui("Canvas", null, 960f, 540f, 1920f, 1080f, typeof(Canvas), typeof(GameSceneInterfaceManager));
            canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            Go("EventSystem", null, typeof(EventSystem));
            Transform root = canvas.transform;
            GameSceneInterfaceManager ui = canvas.GetComponent<GameSceneInterfaceManager>();
            ButtonUi("HomeButton", root, ui.LeaveToMainMenu, null, -860f, 440f, 150f, 150f);
            Label("LevelLabel", root, "level", -200f, 480f);
            ui.levelText = Label("LevelText", root, null, 0f, 480f);

            GameObject wait = Off(Ui("WaitForPurchase", root, 0f, 0f, 1000f, 400f, typeof(Image)));
            ui.waitForPurchasePanel = wait;
            ui.waitForPurchasePanelTranslatedText = Label("Text", wait.transform, "waitForPurchase", 0f, 0f, 900f, 300f);

            // The paywall: the purchase popup, whose close button starts the category again.
            GameObject payWall = Off(Ui("PayWall", root, 0f, 0f, 1920f, 1080f, typeof(Canvas), typeof(Image), typeof(Animator)));
            ui.payWallPanel = payWall;
            InAppPurchasePopup popup = payWall.AddComponent<InAppPurchasePopup>();
            Label("Title", payWall.transform, "iapTitle", 0f, 350f, 1200f, 100f);
            ui.blurManager = PopupClips(payWall, blur);
            Set(popup, "animator", payWall.GetComponent<Animator>(), "blurManager", ui.blurManager,
                "priceText", Label("Price", payWall.transform, null, 0f, 0f),
                "badConnectionMessage", Label("BadConnection", payWall.transform, "iapBadConnection", 0f, 150f, 1200f, 100f).gameObject,
                "IAPMessage", Label("IAPMessage", payWall.transform, "iapMessage", 0f, 150f, 1200f, 100f).gameObject,
                "clickAudio", Clip("Click"), "ageVerificationGate", AgeGate(payWall.transform, Equation(root)));
            ButtonUi("Buy", payWall.transform, popup.TryAndBuy, "iapBuy", 0f, -200f, 400f, 120f).onClick.AddListener(popup.PlayClickSound);
            ButtonUi("Retry", payWall.transform, popup.Retry, "iapRetry", 0f, -350f, 300f, 100f).onClick.AddListener(popup.PlayClickSound);
            ButtonUi("Close", payWall.transform, popup.CloseButton, "close", 850f, 450f, 100f, 100f).onClick.AddListener(popup.PlayClickSound);
            ButtonUi("Restart", payWall.transform, ui.PayWallRestartButton, "paywallRestart", -600f, -400f, 300f, 100f);
            ButtonUi("Menu", payWall.transform, ui.LeaveToMainMenu, "paywallMenu", 600f, -400f, 300f, 100f);
        }

        /// <summary>A child object at a local position with these components.</summary>
        private static GameObject Part(string name, GameObject parent, Vector3 localPosition, params Type[] components)
        {
            GameObject go = Go(name, parent.transform, components);
            go.transform.localPosition = localPosition;
            return go;
        }

        private static ParticleSystem Particles(string name, GameObject parent, bool active)
        {
            GameObject go = Part(name, parent, Vector3.zero, typeof(ParticleSystem));
            if (!active)
            {
                Off(go);
            }
            return go.GetComponent<ParticleSystem>();
        }

        /// <summary>The animation events of an animator's clips: (trigger, method, delay) triples.</summary>
        private static void Events(Animator animator, params object[] events)
        {
            for (int i = 0; i < events.Length; i += 3)
            {
                animator.AddClipEvent((string)events[i], (string)events[i + 1], (float)events[i + 2]);
            }
        }

        private static Mesh[] Meshes(string[] names, string suffix)
        {
            return Array.ConvertAll(names, n => MeshArt(n + suffix));
        }

        private static Sprite[] Sprites(string[] names, string suffix)
        {
            return Array.ConvertAll(names, n => SpriteArt(n + suffix));
        }
    }
}
