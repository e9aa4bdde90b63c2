/*
 * Runs a level-based sorting game scene. It picks the mode and starting level, builds each level's
 * machines, shapes and objective holes from LevelData through ShapeFactory, and moves on once
 * every hole is filled. Two ground objects take turns: one hosts the level being played while the
 * following level is prebuilt on the other with its shapes deactivated. GoToNextLevel swaps the
 * grounds, slides the new one under the last filled hole, lowers the camera, gives the old ground
 * a new look and then calls LoadCurrentLevel. LoadLevel moves the prebuilt next-level lists into
 * the current lists and prebuilds the level after. Looks that depend on the ground (trail, stencil
 * value, hole mask, drag sound) are chosen by comparing a ground with groundOne.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Needs ShapeFactory, GameObjectGrid, PracticeModeManager, RewardBookManager and
/// MachineTutorialManager on the same GameObject, because Awake fetches each of them with
/// GetComponent.
/// </summary>
public class ShapeAndColorGameManager : MonoBehaviour
{
    /// <summary>
    /// Zero-based index into the active mode's level list. GoToNextLevel increments it and, outside
    /// practice, saves it per mode.
    /// </summary>
    public int                      currentLevel;
    public GameModes                currentGameMode;

    public Camera                   mainCamera;
    /// <summary>
    /// Total length of the camera descent in seconds. The ground tween uses half of it as its delay
    /// and the other half as its duration.
    /// </summary>
    public float                    cameraLevelMovementTime;

    /// <summary>
    /// Indexed by groundOneInformation and groundTwoInformation. RandomizeGround draws indices 0 to
    /// 4, so at least five entries are read.
    /// </summary>
    public GroundInformation[]      allGroundInformations;
    public Mesh                     blackboard169Mesh;
    public GameObject               helpArrowPrefab;


    /// <summary>
    /// -1 means no look has been picked yet, so the first RandomizeGround calls exclude nothing in
    /// the 0 to 4 range.
    /// </summary>
    [HideInInspector] public int    groundOneInformation = -1;
    [HideInInspector] public int    groundTwoInformation = -1;
    [HideInInspector] public ShapeFactory shapeFactory;


    private bool                    lastLevelReached;
    /// <summary>
    /// Set together with the paywall. GoToNextLevel then holds the descent until the purchase
    /// reports completion.
    /// </summary>
    private bool                    waitForPurchaseCompletion;

    /// <summary>
    /// Ends up true only when the most recent LoadLevelData call saw both a color machine and a
    /// shape machine. It is passed to grid space finding and it blocks the machine tutorial.
    /// </summary>
    private bool                    currentLevelHasTwoMachines;
    /// <summary>
    /// Makes sure a level's completion starts GoToNextLevel only once. It is cleared after the next
    /// level has been loaded.
    /// </summary>
    private bool                    levelCompletionCalled;
    /// <summary>
    /// Limits the machine tutorial to one run per scene.
    /// </summary>
    private bool                    machineTutorialPlayed;

    /// <summary>
    /// The "current" lists hold the objects of the level being played. The "next" lists hold the
    /// prebuilt following level, and LoadLevel moves them into the current lists.
    /// </summary>
    private List<ObjectiveHole>     currentLevelHoles = new List<ObjectiveHole>();
    private List<ObjectiveHole>     nextLevelHoles = new List<ObjectiveHole>();

    private List<Shape>             currentLevelShapes = new List<Shape>();
    private List<Shape>             nextLevelShapes = new List<Shape>();

    private List<GameObject>        currentLevelMachines = new List<GameObject>();
    private List<GameObject>        nextLevelMachines = new List<GameObject>();

    [SerializeField] private LayerMask            raycastLayerMaskForSpawning;

    [SerializeField] private LevelList            colorLevelList;
    [SerializeField] private LevelList            shapeLevelList;
    [SerializeField] private LevelList            tunnelLevelList;

    [SerializeField] private GameObject           groundOne;
    [SerializeField] private GameObject           groundTwo;

    /// <summary>
    /// Swapped in GoToNextLevel. currentGround hosts play, and nextGround receives the prebuilt
    /// level.
    /// </summary>
    private GameObject                            currentGround;
    private GameObject                            nextGround;

    /// <summary>
    /// World-space area into which grid cells are mapped. It starts from groundOne's collider and
    /// is refreshed from the new current ground after each descent.
    /// </summary>
    private Bounds                                groundBounds;

    [SerializeField] private Material             groundOneHoleMaskMaterial;
    [SerializeField] private Material             groundTwoHoleMaskMaterial;

    private GameObjectGrid                        gameObjectGrid;
    private PracticeModeManager                   practiceModeManager;
    private RewardBookManager                     rewardBookManager;
    private MachineTutorialManager                machineTutorialManager;

    /// <summary>
    /// The shape that fell into the last filled hole. LoadLevel keeps this object and turns it into
    /// the first prebuilt shape, so the piece the player just dropped carries on into the new
    /// level.
    /// </summary>
    private Shape                                 lastCorrectFallenShape;

    private static ShapeAndColorGameManager       instance;

    public Shape LastCorrectFallenShape
    {
        get { return lastCorrectFallenShape; }
        set { lastCorrectFallenShape = value; }
    }

    /// <summary>
    /// Lazy singleton: the first access searches the scene with FindObjectOfType and caches the
    /// result.
    /// </summary>
    public static ShapeAndColorGameManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ShapeAndColorGameManager>();
            }

            return instance;
        }
    }

       
    void Awake()
    {
        shapeFactory = GetComponent<ShapeFactory>();
        gameObjectGrid = GetComponent<GameObjectGrid>();
        practiceModeManager = GetComponent<PracticeModeManager>();
        rewardBookManager = GetComponent<RewardBookManager>();
        machineTutorialManager = GetComponent<MachineTutorialManager>();
    }

    /// <summary>
    /// Do the initial loading of the scene
    /// </summary>
    void Start()
    {
        Application.targetFrameRate = 30;

        lastLevelReached = false;

        // Falls back to the Colors mode when no GameModeStateManager instance exists.
        if (GameModeStateManager.Instance != null)
        {
            currentGameMode = GameModeStateManager.Instance.currentGameMode;
        }
        else
        {
            currentGameMode = GameModes.Colors;
        }

        currentGround = groundOne;
        nextGround = groundTwo;
        groundBounds = groundOne.GetComponent<Collider>().bounds;

        // On screens wider than an aspect ratio of 1.7, entry 1 of the ground looks uses
        // blackboard169Mesh instead of its own mesh.
        if (Camera.main.aspect > 1.7f)
        {
            allGroundInformations[1].groundMesh = blackboard169Mesh;
        }

        // Gives both grounds a look. The second call excludes the first ground's index, so the two
        // grounds start out different.
        RandomizeGround(groundOne, ref groundOneInformation, ref groundTwoInformation);
        RandomizeGround(groundTwo, ref groundTwoInformation, ref groundOneInformation);

        // Practice always starts at level 0. Its level list has to be built by PracticeModeManager
        // here, before LoadLevel reads it through GetLevelData.
        if (currentGameMode == GameModes.Practice)
        {
            currentLevel = 0;

            switch (GameModeStateManager.Instance.currentPracticeMode)
            {
                case PracticeMode.Color:
                    practiceModeManager.SetPracticeLevelsForColor(GameModeStateManager.Instance.practiceModeColor);
                    break;

                case PracticeMode.Shape:
                    practiceModeManager.SetPracticeLevelsForShape(GameModeStateManager.Instance.practiceModeShape);
                    break;
            }
        }
        else
        {
            //Load current level per game mode from save file
            currentLevel = AccountManager.Instance.CurrentKid.state.GetCurrentLevel(currentGameMode);

            // A saved level at or past the last index wraps back to 0. For example, with 20 levels
            // the maximum is 19, so a saved 19 restarts at 0.
            if (currentLevel >= GetMaxLevel())
            {
                currentLevel = 0;
            }
        }

        GoogleAnalyticsSingleton.Instance.LogEvent("Game", "GameSceneStarted", currentGameMode.ToString());

        // On this first call the next lists are empty, so LoadLevel builds the current level
        // directly and then prebuilds the next one.
        LoadLevel(currentLevel);
    }

    /// <summary>
    /// Checks if all of the objectives are filled
    /// </summary>
    /// <param name="completionHole">The hole that was just completed</param>
    /// <returns>Whether the level is completed or not</returns>
    public bool CheckForLevelCompletion(ObjectiveHole completionHole)
    {
        // Returns false at the first unfilled hole. An empty hole list counts as completed.
        foreach (ObjectiveHole hole in currentLevelHoles)
        {
            if (!hole.holeCompleted)
            {
                return false;
            }
        }

        // Without the in-app purchase, finishing a level at or beyond the free limit shows the
        // paywall. The transition still starts, but it waits for the purchase partway through.
        if (!AccountManager.Instance.InApp() && 
            currentLevel >= GameLogicConstants.MaxFreePlayLevelNumber)
        {
            if (!levelCompletionCalled)
            {
                levelCompletionCalled = true;
                GameSceneInterfaceManager.Instance.ShowPayWall();
                waitForPurchaseCompletion = true;
                StartCoroutine(GoToNextLevel(completionHole.gameObject.transform.position));
            }
        }
        else
        {
            if (!levelCompletionCalled)
            {
                levelCompletionCalled = true;
                StartCoroutine(GoToNextLevel(completionHole.gameObject.transform.position));
            }
        }
        // Returns true even on repeated calls for the same level, although only the first one
        // starts the transition.
        return true;
    }

    public void RestartFromPaywall()
    {
        // Resets the saved level of this mode to 0 before reloading the scene, so the reload
        // starts from the beginning.
        AccountManager.Instance.CurrentKid.state.UpdateGameModeState(0, currentGameMode);
        CommonSceneManager.ReloadGameScene();
    }

    /// <summary>
    /// Reloads the current level
    /// </summary>
    public void LoadCurrentLevel()
    {
        // Trails are removed using the ground type of the ground that is currently active.
        if (currentGround == groundOne)
        {
            shapeFactory.RemoveTrails(currentLevelShapes, allGroundInformations[groundOneInformation].groundType);
        }
        else
        {
            shapeFactory.RemoveTrails(currentLevelShapes, allGroundInformations[groundTwoInformation].groundType);
        }

        // The fallen shape is taken out before freeing so it survives; LoadLevel reuses it as a
        // playable shape.
        currentLevelShapes.Remove(lastCorrectFallenShape);

        // Shapes and holes go back to ShapeFactory, while machines are destroyed outright.
        shapeFactory.FreeShapes(currentLevelShapes);
        shapeFactory.FreeHoles(currentLevelHoles);

        currentLevelHoles.Clear();
        currentLevelShapes.Clear();

        foreach (GameObject machine in currentLevelMachines)
        {
            Destroy(machine);
        }

        currentLevelMachines.Clear();

        // By this point the current lists are empty, so LoadLevel fills them from the prebuilt
        // next lists.
        LoadLevel(currentLevel);
    }

    public void CompleteMinigameSequence()
    {
        rewardBookManager.CloseBook();
    }

    public void CompleteGameCategory()
    {
        rewardBookManager.CloseBook();
        // Restarts at level 0 inside the running scene, without reloading it.
        currentLevel = 0;
        LoadLevel(currentLevel);
    }

    public bool GetMinigameStatus()
    {
        return rewardBookManager.minigameIsActive;
    }

    public void StopTutorial()
    {
        machineTutorialManager.StopMachineTutorial();
    }

    /// <summary>
    /// Loads a level
    /// </summary>
    /// <param name="levelIndex">The level to load</param>
    private void LoadLevel(int levelIndex)
    {
        // Logs the analytics screen name before any building starts.
        AnalyticScreenLog();

        LevelData currentLevelData = ScriptableObject.CreateInstance<LevelData>();
        LevelData nextLevelData = ScriptableObject.CreateInstance<LevelData>();

        // Both lookups go through the same currentLevel test in GetLevelData, so they either both
        // return data or both return null and set lastLevelReached. For example, with 10 levels,
        // currentLevel 8 gives entries 8 and 9, while currentLevel 9 gives null.
        currentLevelData = GetLevelData(currentGameMode, currentLevel);
        nextLevelData = GetLevelData(currentGameMode, currentLevel + 1);

        // Taken when a prebuilt next level exists. Otherwise, as on the first load, the current
        // level is built straight from its data.
        if (nextLevelHoles.Count != 0 && nextLevelShapes.Count != 0)
        {
            if (nextLevelHoles.Count != 0)
            {
                currentLevelHoles.AddRange(nextLevelHoles);
                nextLevelHoles.Clear();
            }

            if (nextLevelMachines.Count != 0)
            {
                currentLevelMachines.AddRange(nextLevelMachines);
                nextLevelMachines.Clear();
            }

            if (nextLevelShapes.Count != 0)
            {
                currentLevelShapes.AddRange(nextLevelShapes);

                foreach (Shape dragableShape in nextLevelShapes)
                {
                    // Prebuilt shapes were deactivated when they were created, so they are turned
                    // back on here.
                    dragableShape.gameObject.SetActive(true);
                }

                // currentLevelShapes was emptied by LoadCurrentLevel, so its first entry is the
                // first prebuilt shape. Its shape is copied onto lastCorrectFallenShape, and the
                // pooled original is freed further down.
                Shape shapeToKeep = currentLevelShapes.First();
                currentLevelShapes.Remove(shapeToKeep);

                Vector3 oldShapePosition = lastCorrectFallenShape.transform.position;
                lastCorrectFallenShape.SwitchShapeUsingAnother(shapeToKeep);

                if (lastCorrectFallenShape != null)
                {
                    // The trail is set for the ground the shape now rests on. The SetTrailMaterial
                    // values 4 and 2 match the stencil references that RandomizeGround assigns to
                    // groundOne and to the other ground.
                    if (currentGround == groundOne)
                    {
                        shapeFactory.SetShapeTrail(lastCorrectFallenShape, allGroundInformations[groundOneInformation].groundType, allGroundInformations[groundOneInformation].trailType);
                        lastCorrectFallenShape.SetTrailMaterial(4);
                    }
                    else
                    {
                        shapeFactory.SetShapeTrail(lastCorrectFallenShape, allGroundInformations[groundTwoInformation].groundType, allGroundInformations[groundTwoInformation].trailType);
                        lastCorrectFallenShape.SetTrailMaterial(2);
                    }
                }

                // The shape's current position becomes its reset position.
                lastCorrectFallenShape.SpecialNewInitialPosition(lastCorrectFallenShape.transform.position);
                lastCorrectFallenShape.SetTrailOffset(currentGround.transform.parent.position);
                lastCorrectFallenShape.SetShapeBoxBounds();
                lastCorrectFallenShape.dragAudioSource.clip = AudioDispatcher.Instance.GetDragAudioClip(GetGroundType(currentGround), ShapeMaterial.Wood);

                // we free the switched resource shape (kind of awkward)
                shapeFactory.FreeShape(shapeToKeep);


                // Moves each remaining prebuilt shape from its grid cell to world x and z on the
                // new ground, with the same formula as FindValidSpawnPoint but clamped so the
                // shape stays one size inside the bounds. For a ground width of 10 split into 5
                // rows, row 2 and a shape 1 wide: 0 + 2*2 + 1*1.1 = 5.1.
                foreach (Shape dragableShape in currentLevelShapes)
                {
                    Vector3 position = dragableShape.transform.position;
                    Vector3 shapeSize = dragableShape.GetComponent<Collider>().bounds.size;

                    int rowPosition;
                    int columnPosition;
                    // This reads the cells recorded while the level was prebuilt. It has to happen
                    // before the grid is cleared further down.
                    gameObjectGrid.FindObjectReference(dragableShape.gameObject, out rowPosition, out columnPosition);

                    float x = groundBounds.min.x + (groundBounds.size.x / GameLogicConstants.MaxRow) * rowPosition + shapeSize.x * (1.3f - rowPosition * 0.1f);
                    x = Mathf.Clamp(x, groundBounds.min.x + shapeSize.x, groundBounds.max.x - shapeSize.x);
                    position.x = x;

                    float z = groundBounds.min.z + (groundBounds.size.z / GameLogicConstants.MaxColumn) * columnPosition + shapeSize.z * (1.3f - columnPosition * 0.1f);
                    z = Mathf.Clamp(z, groundBounds.min.z + shapeSize.z, groundBounds.max.z - shapeSize.z);
                    position.z = z;

                    // Shapes start 10 units above the ground and get a downward velocity of 14, so
                    // they drop into place.
                    position.y = currentGround.transform.parent.position.y + 10f;

                    dragableShape.SetNewInitialPosition(position);
                    Vector3 velocityToRighten = new Vector3(0, -14f, 0);
                    dragableShape.GetComponent<Rigidbody>().velocity = velocityToRighten;
                    dragableShape.SetTrailOffset(currentGround.transform.parent.position);
                    dragableShape.SetShapeBoxBounds();
                    dragableShape.dragAudioSource.clip = AudioDispatcher.Instance.GetDragAudioClip(GetGroundType(currentGround), ShapeMaterial.Wood);
                }

                // The reused shape goes back in at the end, so currentLevelShapes[0] below is a
                // prebuilt shape.
                currentLevelShapes.Add(lastCorrectFallenShape);
                nextLevelShapes.Clear();

                // Runs once per scene, for a level with at least one machine when
                // currentLevelHasTwoMachines is false. It pairs the first shape with the first
                // machine.
                if (!machineTutorialPlayed && !currentLevelHasTwoMachines && currentLevelMachines.Count > 0)
                {
                    machineTutorialManager.PrepareMachineTutorial(currentLevelShapes[0], currentLevelMachines[0]);
                    machineTutorialPlayed = true;
                    machineTutorialManager.StartMachineTutorial();
                }
            }
        }
        else
        {
            // Builds the current level directly on currentGround.
            LoadLevelData(currentLevelData, true);
            gameObjectGrid.SetGridSpaceFindingOptions(true, true);
        }

        if (!lastLevelReached)
        {
            // Clears grid occupancy so the level prebuilt on nextGround gets fresh cells.
            gameObjectGrid.ClearCurrentGrid();
            LoadLevelData(nextLevelData, false);
        }
    }

    public GroundTypes GetGroundType(GameObject ground)
    {
        // An object without the "Ground" tag gets Bathroom. A tagged object other than groundOne
        // is treated as groundTwo.
        if (ground.CompareTag("Ground"))
        {
            if (ground == groundOne)
            {
                return allGroundInformations[groundOneInformation].groundType;
            }
            else
            {
                return allGroundInformations[groundTwoInformation].groundType;
            }
        }

        return GroundTypes.Bathroom;
    }

    /// <summary>
    /// Same choice as above, based on currentGround.
    /// </summary>
    public GroundTypes GetGroundType()
    {
        if (currentGround == groundOne)
        {
            return allGroundInformations[groundOneInformation].groundType;
        }
        else
        {
            return allGroundInformations[groundTwoInformation].groundType;
        }
    }

    /// <summary>
    /// Turns the grid cell chosen by GameObjectGrid into world x and z inside groundBounds, leaving
    /// y for the caller. The offset extents*(1.3 - 0.1*index) shrinks with the index: row 0 adds
    /// 1.3 extents and row 3 adds 1.0.
    /// </summary>
    private void FindValidSpawnPoint(GameObject addedObject, ref Vector3 position)
    {
        Vector3 extents = addedObject.GetComponent<Collider>().bounds.extents;

        int rowPosition;
        int columnPosition;
        gameObjectGrid.FindGridSpace(addedObject, out rowPosition, out columnPosition, currentLevelHasTwoMachines);

        position.x = groundBounds.min.x + (groundBounds.size.x / GameLogicConstants.MaxRow) * rowPosition + extents.x * (1.3f - rowPosition * 0.1f);
        position.z = groundBounds.min.z + (groundBounds.size.z / GameLogicConstants.MaxColumn) * columnPosition + extents.z * (1.3f - columnPosition * 0.1f);
    }

    /// <summary>
    /// Same cell-to-world mapping for machines, but the offset is always exactly one extent.
    /// bigMachine is passed through to the grid search.
    /// </summary>
    private void FindValidMachineSpawnPoint(GameObject addedObject, ref Vector3 position, bool bigMachine = false)
    {
        Vector3 extents = addedObject.GetComponent<Collider>().bounds.extents;

        int rowPosition;
        int columnPosition;
        gameObjectGrid.FindGridSpaceForMachines(addedObject, out rowPosition, out columnPosition, bigMachine);

        position.x = groundBounds.min.x + (groundBounds.size.x / GameLogicConstants.MaxRow) * rowPosition + extents.x;
        position.z = groundBounds.min.z + (groundBounds.size.z / GameLogicConstants.MaxColumn) * columnPosition + extents.z;
    }

    /// <summary>
    /// Returns null and sets lastLevelReached once currentLevel is no longer below Count - 1. An
    /// unknown mode logs a warning and returns null without setting the flag.
    /// </summary>
    private LevelData GetLevelData(GameModes gameMode, int level)
    {
        switch (gameMode)
        {
            case GameModes.Colors:
                if (colorLevelList.levelList.Count - 1 > currentLevel)
                {
                    return colorLevelList.levelList[level];
                }
                else
                {
                    lastLevelReached = true;
                    return null;
                }

            case GameModes.Shapes:
                if (shapeLevelList.levelList.Count - 1 > currentLevel)
                {
                    return shapeLevelList.levelList[level];
                }
                else
                {
                    lastLevelReached = true;
                    return null;
                }

            case GameModes.Tunnel:
                if (tunnelLevelList.levelList.Count - 1 > currentLevel)
                {
                    return tunnelLevelList.levelList[level];
                }
                else
                {
                    lastLevelReached = true;
                    return null;
                }

            case GameModes.Practice:
                if (practiceModeManager.GetPracticeLevels().levelList.Count - 1 > currentLevel)
                {
                    return practiceModeManager.GetPracticeLevels().levelList[level];
                }
                else
                {
                    lastLevelReached = true;
                    return null;
                }

            default:
                Debug.LogWarning("Invalid Game Mode Entered");
                return null;
        }
    }

    /// <summary>
    /// Returns the last index of the mode's level list, which is -1 for an empty list, and a fixed
    /// 100 for Practice.
    /// </summary>
    private int GetMaxLevel()
    {
        switch (currentGameMode)
        {
            case GameModes.Colors:
                return colorLevelList.levelList.Count - 1;

            case GameModes.Shapes:
                return shapeLevelList.levelList.Count - 1;

            case GameModes.Tunnel:
                return tunnelLevelList.levelList.Count- 1;

            case GameModes.Practice:
                return 100;

            default:
                Debug.LogWarning("Invalid Game Mode Entered");
                return 0;
        }
    }

    /// <summary>
    /// Loads the data for a level
    /// </summary>
    /// <param name="levelData">The data to be loaded</param>
    private void LoadLevelData(LevelData levelData, bool isCurrentLevelData)
    {
        // The current level is built on currentGround and the prebuilt level on nextGround.
        GameObject groundUsed;
        if (isCurrentLevelData)
        {
            groundUsed = currentGround;
        }
        else
        {
            groundUsed = nextGround;
        }

        // Starts true and is cleared when either machine is missing, so it ends true only when
        // both are present.
        currentLevelHasTwoMachines = true;

        if (levelData.hasColorMachine)
        {
            GameObject colorMachineObject;
            shapeFactory.HandleColorMachineData(levelData.colorMachineData, out colorMachineObject);
            HandleShapeFactoryMachines(colorMachineObject, groundUsed, isCurrentLevelData);
        }
        else
        {
            currentLevelHasTwoMachines = false;
        }

        if (levelData.hasShapeMachine)
        {
            GameObject shapeMachineObject;
            shapeFactory.HandleShapeMachineData(levelData.shapeMachineData, out shapeMachineObject);
            // The shape machine is placed with bigMachine set to true.
            HandleShapeFactoryMachines(shapeMachineObject, groundUsed, isCurrentLevelData, true);
        }
        else
        {
            currentLevelHasTwoMachines = false;
        }

        foreach (ShapeData shapeData in levelData.shapeList)
        {
            GameObject shapeObject;
            GameObject holeObject;
            // First pass: every listed shape is created with the random flag off, and each created
            // shape gets a trail, an offset and a drag sound for the ground it is built on.
            shapeFactory.HandleShapeData(shapeData, out shapeObject, out holeObject, false);

            if (shapeObject != null)
            {
                Shape shape = shapeObject.GetComponent<Shape>();

                if (groundUsed == groundOne)
                {
                    shapeFactory.SetShapeTrail(shapeObject.GetComponent<Shape>(), allGroundInformations[groundOneInformation].groundType, allGroundInformations[groundOneInformation].trailType);
                    shape.SetTrailMaterial(4);
                }
                else
                {
                    shapeFactory.SetShapeTrail(shapeObject.GetComponent<Shape>(), allGroundInformations[groundTwoInformation].groundType, allGroundInformations[groundTwoInformation].trailType);
                    shape.SetTrailMaterial(2);
                }

                shape.SetTrailOffset(groundUsed.transform.parent.position);
                shape.SetShapeBoxBounds();
                shape.dragAudioSource.clip = AudioDispatcher.Instance.GetDragAudioClip(GetGroundType(groundUsed), ShapeMaterial.Wood);
            }

            HandleShapeFactoryObjects(shapeObject, holeObject, groundUsed, isCurrentLevelData);
        }

        // Picks the entries marked randomShape and drops random ones until randomShapesAmount
        // remain. For example, 5 candidates with an amount of 2 lose 3. If the amount is at least
        // the count, all candidates are kept.
        List<ShapeData> randomizedShapesList = levelData.shapeList.FindAll(shape => shape.randomShape == true);

        while (randomizedShapesList.Count > levelData.randomShapesAmount)
        {
            randomizedShapesList.RemoveAt(Random.Range(0, randomizedShapesList.Count));
        }

        foreach (ShapeData shapeData in randomizedShapesList)
        {
            GameObject shapeObject;
            GameObject holeObject;
            // Second pass: the surviving random entries are created with the random flag on and
            // placed the same way.
            shapeFactory.HandleShapeData(shapeData, out shapeObject, out holeObject, true);

            HandleShapeFactoryObjects(shapeObject, holeObject, groundUsed, isCurrentLevelData);
        }
    }

    /// <summary>
    /// Reapplies the current ground's trail settings and offset to a shape that respawns.
    /// </summary>
    public void ShapeRespawning(GameObject shape)
    {
        if (currentGround == groundOne)
        {
            shapeFactory.SetShapeTrail(shape.GetComponent<Shape>(), allGroundInformations[groundOneInformation].groundType, allGroundInformations[groundOneInformation].trailType);
            shape.GetComponent<Shape>().SetTrailMaterial(4);
        }
        else
        {
            shapeFactory.SetShapeTrail(shape.GetComponent<Shape>(), allGroundInformations[groundTwoInformation].groundType, allGroundInformations[groundTwoInformation].trailType);
            shape.GetComponent<Shape>().SetTrailMaterial(2);
        }
       shape.GetComponent<Shape>().SetTrailOffset(currentGround.transform.parent.position);
    }

    /// <summary>
    /// Handles the GameObjects Associated with a Shape
    /// </summary>
    /// <param name="shape">shape to be handled</param>
    /// <param name="hole">hole to be handled</param>
    private void HandleShapeFactoryObjects(GameObject shape, GameObject hole, GameObject groundUsed, bool isCurrentLevelData)
    {
        // A hole is placed at ground height, gets the mask material of its ground, and is parented
        // to the ground's parent so it moves with the ground tween.
        if (hole != null)
        {
            Vector3 spawnHolePosition = hole.transform.position;
            FindValidSpawnPoint(hole, ref spawnHolePosition);
            spawnHolePosition.y = groundUsed.transform.parent.position.y;

            ObjectiveHole objectiveHole = hole.GetComponent<ObjectiveHole>();
            objectiveHole.SetPosition(spawnHolePosition);

            if (groundUsed == groundOne)
            {
                objectiveHole.SetMaskFilterMaterial(groundOneHoleMaskMaterial);
            }
            else
            {
                objectiveHole.SetMaskFilterMaterial(groundTwoHoleMaskMaterial);
            }

            if (isCurrentLevelData)
            {
                currentLevelHoles.Add(objectiveHole);
            }
            else
            {
                nextLevelHoles.Add(objectiveHole);
            }

            AddHoleToGround(hole, groundUsed.transform.parent);
        }

        if (shape != null)
        {
            Vector3 spawnShapePosition = shape.transform.position;
            FindValidSpawnPoint(shape, ref spawnShapePosition);

            // Only current-level shapes are lifted to 0.5 above the ground. Prebuilt shapes keep
            // their factory y, are deactivated, and are repositioned later by LoadLevel.
            if (isCurrentLevelData)
            {
                spawnShapePosition.y = groundUsed.transform.parent.position.y + 0.5f;
            }

            Shape shapeComp = shape.GetComponent<Shape>();

            if (isCurrentLevelData)
            {
                shapeComp.dragAudioSource.clip = AudioDispatcher.Instance.GetDragAudioClip(GetGroundType(groundUsed), ShapeMaterial.Wood);
                shapeComp.SetNewInitialPosition(spawnShapePosition);
                currentLevelShapes.Add(shapeComp);
            }
            else
            {
                shapeComp.dragAudioSource.clip = AudioDispatcher.Instance.GetDragAudioClip(GetGroundType(groundUsed), ShapeMaterial.Wood);
                shape.SetActive(false);
                nextLevelShapes.Add(shapeComp);
            }
        }
    }

    private void HandleShapeFactoryMachines(GameObject machine, GameObject groundUsed, bool isCurrentLevelData, bool bigMachine = false)
    {
        // A machine is placed at ground height and parented to the ground's parent, so it travels
        // with that ground.
        if (machine != null)
        {
            Vector3 machinePosition = machine.transform.position;
            FindValidMachineSpawnPoint(machine, ref machinePosition, bigMachine);
            machinePosition.y = groundUsed.transform.parent.position.y;
            machine.transform.position = machinePosition;

            AddMachineToGround(machine, groundUsed.transform.parent);
 
            if (isCurrentLevelData)
            {
                currentLevelMachines.Add(machine);
            }
            else
            {
                nextLevelMachines.Add(machine);
            }
        }
    }

    private void AddHoleToGround(GameObject hole, Transform commonGroundTransform)
    {
        hole.transform.parent = commonGroundTransform;
    }

    private void AddMachineToGround(GameObject machine, Transform commonGroundTransform)
    {
        machine.transform.parent = commonGroundTransform;
    }

    /// <summary>
    /// Moves the next ground under the hole, the camera down, then procedes to the next level
    /// </summary>
    /// <returns>Empty yield return until a certain distance is no longer fufilled</returns>
    private IEnumerator GoToNextLevel(Vector3 lastHolePosition)
    {
        // Open a book before beginning to pull up the ground sequence...
        if (currentGameMode != GameModes.Practice &&
            (((currentLevel + 1) % AccountManager.Instance.user.levelsBetweenRewards == 0 && 
             AccountManager.Instance.user.levelsBetweenRewards < ContentMenuSettings.PENGUIN_FREQUENCY_MAX) || 
             currentLevel == GetMaxLevel()))
        {
            // Prepared before the descent when the next level number is a multiple of
            // levelsBetweenRewards (and that setting is below PENGUIN_FREQUENCY_MAX), or when this
            // is the last level. With a setting of 5, finishing index 4 gives 5 % 5 == 0.
            rewardBookManager.PrepareToOpenBook();
        }

        Instance.StopTutorial();

        // The camera moves from its current position to a point level with the hole in x and z and
        // 4 units below it.
        Vector3 cameraBasePosition = mainCamera.transform.position;

        Vector3 positionOverHole = mainCamera.transform.position;
        positionOverHole.x = lastHolePosition.x;
        positionOverHole.z = lastHolePosition.z;

        Vector3 positionUnderHole = positionOverHole;
        positionUnderHole.y = lastHolePosition.y - 4f;

        // change the ground used to be cleared here
        if (currentGround == groundOne)
        {
            // Swapped before the descent, so currentGround is now the ground that was prebuilt and
            // will rise under the hole.
            currentGround = groundTwo;
            nextGround = groundOne;
        }
        else
        {
            currentGround = groundOne;
            nextGround = groundTwo;
        }

        Vector3 newGroundPosition = positionUnderHole;
        // The new ground is set 14 below the camera target, which is 18 below the hole. Its x and
        // z are rounded to one decimal.
        newGroundPosition.y -= 14f;

        newGroundPosition.x = Mathf.Round(newGroundPosition.x * 10f) / 10f;
        newGroundPosition.z = Mathf.Round(newGroundPosition.z * 10f) / 10f;

        // The ground's parent, carrying its holes and machines, tweens into place during the
        // second half of the camera time.
        iTween.MoveTo(currentGround.transform.parent.gameObject, iTween.Hash("position", newGroundPosition, "time", 
                                                                             cameraLevelMovementTime * 0.5f,
                                                                             "delay", cameraLevelMovementTime * 0.5f,
                                                                             "EaseType", iTween.EaseType.easeOutExpo));

        yield return Yielders.Get(0.5f);

        // Runs after a 0.5 second wait.
        lastCorrectFallenShape.SetToCollisionLayer();

        if (waitForPurchaseCompletion)
        {
            // Blocks here until the purchase completes. Each frame it shows the failure message
            // while the wait mode is active and the store is disconnected.
            while (!FullVersionIAP.Instance.purchaseCompleted)
            {
                if (GameSceneInterfaceManager.Instance.waitModeActive && !FullVersionIAP.Instance.IsConnected())
                {
                    GameSceneInterfaceManager.Instance.ShowPurchaseFailure();
                }

                yield return Yielders.EndOfFrame;
            }
            GameSceneInterfaceManager.Instance.TransactionCompleted();
        }
        

        float currentLerpTime = 0f;
        bool moveLastCurrentGround = true;

        //continuois smooth lerp camera down, also randomizing the next ground
        while (currentLerpTime / cameraLevelMovementTime < 1f)
        {
            // Normalized time from 0 to 1. Height uses smootherstep, 6t^5-15t^4+10t^3, which gives
            // 0.5 at t = 0.5. Horizontal movement uses a sine ease-out. The height target sinks
            // from 8 above the under-hole point to the point itself.
            float t = currentLerpTime / cameraLevelMovementTime;

            //Falls quickly, then slows down
            float smootherStep = t * t * t * (t * (6f * t - 15f) + 10f);
            //ease out
            float easeOutStep = Mathf.Sin(t * Mathf.PI * 0.5f);

            Vector3 stepEndPosition;
            stepEndPosition.x = Mathf.Lerp(cameraBasePosition.x, positionUnderHole.x, (easeOutStep));
            stepEndPosition.z = Mathf.Lerp(cameraBasePosition.z, positionUnderHole.z, (easeOutStep));
            stepEndPosition.y = Mathf.Lerp(cameraBasePosition.y, positionUnderHole.y + 8f * (1f - t), smootherStep);

            mainCamera.transform.position = stepEndPosition;

            currentLerpTime += Time.deltaTime;

            // Once the camera is within 3 units of the under-hole height, the old ground is parked
            // 18 further down, 36 below the hole, and given a new look for the next prebuild. This
            // happens only once per descent.
            if (moveLastCurrentGround && stepEndPosition.y < positionUnderHole.y + 3f)
            {
                newGroundPosition.y -= 18f;
 
                nextGround.transform.parent.position = newGroundPosition;
                moveLastCurrentGround = false;

                if (nextGround == groundOne)
                {
                    RandomizeGround(nextGround, ref groundOneInformation, ref groundTwoInformation);
                }
                else
                {
                    RandomizeGround(nextGround, ref groundTwoInformation, ref groundOneInformation);
                }
            }

            yield return Yielders.EndOfFrame;
        }

        // Refreshed here because every grid-to-world mapping in LoadLevel uses the new current
        // ground's bounds.
        groundBounds = currentGround.GetComponent<Collider>().bounds;

        // Open a book after pulling down the current ground
        if (currentGameMode != GameModes.Practice)
        {
            if (currentLevel == GetMaxLevel())
            {
                // The last level opens the final scene instead of the regular reward book.
                rewardBookManager.OpenLastScene();
            }
            else if ((currentLevel + 1) % AccountManager.Instance.user.levelsBetweenRewards == 0 &&
                AccountManager.Instance.user.levelsBetweenRewards < ContentMenuSettings.PENGUIN_FREQUENCY_MAX)
            {
                rewardBookManager.OpenBook();
            }
        }

        // Waits while a reward minigame is running.
        while (rewardBookManager.minigameIsActive)
        {
            yield return Yielders.EndOfFrame;
        }


        if (lastLevelReached)
        {
            if (currentGameMode != GameModes.Practice)
            {
                // When the last level is reached, outside practice, the level is saved and the
                // scene is reloaded. Practice returns to the main menu after a short delay.
                AccountManager.Instance.CurrentKid.state.UpdateGameModeState(currentLevel, currentGameMode);
                CommonSceneManager.ReloadGameScene();
            }
            else
            {
                yield return Yielders.Get(0.05f);
                CommonSceneManager.LoadMainMenu();
            }
        }
        else
        {
            // The incremented level is saved before loading, so the progress saved per mode
            // already points at the new level.
            currentLevel++;

            if (currentGameMode != GameModes.Practice)
            {
                AccountManager.Instance.CurrentKid.state.UpdateGameModeState(currentLevel, currentGameMode);
            }

            LoadCurrentLevel();
            // Cleared only after the new level is in place, so completion can fire again.
            levelCompletionCalled = false;
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Saves on every pause-state change, in both directions, because pauseStatus is not
        // checked.
        AccountManager.Instance.SaveUserData();
    }

    /// <summary>
    /// Used to Randomize Ground
    /// </summary>
    /// <param name="groundToUse">Ground GameObject to be randomized</param>
    /// <param name="groundCurrentInformation">current ground Information</param>
    /// <param name="otherGroundCurrentInformation">Information of the other ground</param>
    private void RandomizeGround(GameObject groundToUse, ref int groundCurrentInformation, ref int otherGroundCurrentInformation)
    {
        int information;
        // change it to a different ground
        do
        {
            // Random.Range with ints excludes the upper bound, giving 0 to 4. The loop redraws
            // until the index differs from this ground's previous look and from the other ground's
            // look, so with five options at least three are always valid.
            information = Random.Range(0, 5);
        }
        while (information == otherGroundCurrentInformation || information == groundCurrentInformation);

        groundCurrentInformation = information;

        // change the ground and the material
        groundToUse.GetComponent<MeshFilter>().mesh = allGroundInformations[groundCurrentInformation].groundMesh;
        Renderer groundRenderer = groundToUse.GetComponent<Renderer>();
        // Renderer.materials returns a copy, so the array is edited and then assigned back for the
        // change to apply.
        Material[] materialArray = groundRenderer.materials;
        materialArray[0] = allGroundInformations[groundCurrentInformation].groundMaterial;
        groundRenderer.materials = materialArray;

        if (groundToUse == this.groundOne)
        {
            // groundOne gets stencil reference 4 and render queue 2002, and the other ground gets
            // 2 and 2000. These are the same values that SetTrailMaterial receives for shapes on
            // each ground.
            groundRenderer.material.SetInt("_StencilReference", 4);
            groundRenderer.material.renderQueue = 2002;
        }
        else
        {
            groundRenderer.material.SetInt("_StencilReference", 2);
            groundRenderer.material.renderQueue = 2000;
        }
    }

    private void AnalyticScreenLog()
    {
        // Log the current level to Google Analytics
        if (currentGameMode == GameModes.Practice)
        {
            // Screen names take the form "Practicing <color or shape> <level>" in practice and
            // "<mode> <level>" otherwise.
            switch (GameModeStateManager.Instance.currentPracticeMode)
            {
                case PracticeMode.Color:
                    GoogleAnalyticsSingleton.Instance.LogScreen(
                        "Practicing " + GameModeStateManager.Instance.practiceModeColor.ToString() + " " + currentLevel);
                    break;

                case PracticeMode.Shape:
                    GoogleAnalyticsSingleton.Instance.LogScreen(
                        "Practicing " + GameModeStateManager.Instance.practiceModeShape.ToString() + " " + currentLevel);
                    break;
            }
        }
        else
        {
            GoogleAnalyticsSingleton.Instance.LogScreen(
                currentGameMode.ToString() + " " + currentLevel);
        }
    }
}
