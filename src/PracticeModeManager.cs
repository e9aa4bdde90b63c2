/*
 * Fills a fixed set of five practice levels, held in the serialized practiceLevelList, with
 * generated ShapeData entries. One mode drills a chosen shape across colour groups, the other a
 * chosen colour across random shapes. Each Set method first empties every level's shape list
 * through ClearPracticeLevelList, then appends entries to levelList[0] through levelList[4] in
 * order, so the list must hold at least five levels. Difficulty rises level by level as colours
 * are split into groups and entries marked fakeShape are added. GetPracticeLevels returns whatever
 * the last Set call built.
 */
using UnityEngine;

public class PracticeModeManager : MonoBehaviour
{
    [SerializeField]
    private LevelList practiceLevelList;

    public LevelList GetPracticeLevels()
    {
        return practiceLevelList;
    }

    /// <summary>
    /// Every level keeps shapeType as its real target shape. What changes is how the colours are
    /// grouped and how many fakeShape decoys are added, each shaped by
    /// EnumHelper.GetRandomShapeEnum(shapeType). Entry counts for levels 1 to 5 are 1, 2, 3, 4 and
    /// 5, of which 0, 0, 1, 2 and 2 are decoys.
    /// </summary>
    public void SetPracticeLevelsForShape(ShapeType shapeType)
    {
        // Clearing must come first because every level below only appends. Without it, entries
        // from an earlier call would stay in front of the new ones and shift their indices.
        ClearPracticeLevelList();

        // Level 1: Just the selected shape with all the basic colours.
        LevelData levelData = practiceLevelList.levelList[0];
        ShapeData shapeData = new ShapeData();
        shapeData.shape = shapeType;
        // These six basic colours are the same set that levels 2 to 4 reuse, either split into two
        // groups or kept whole.
        shapeData.colors.Add(ShapeColor.Blue);
        shapeData.colors.Add(ShapeColor.Red);
        shapeData.colors.Add(ShapeColor.Yellow);
        shapeData.colors.Add(ShapeColor.Green);
        shapeData.colors.Add(ShapeColor.Orange);
        shapeData.colors.Add(ShapeColor.Purple);
        levelData.shapeList.Add(shapeData);

        // Level 2: Just the basic colour shape of the selected shape with colours separated.
        levelData = practiceLevelList.levelList[1]; 

        // The six colours are split three and three: Blue, Red and Yellow in the first entry,
        // Green, Orange and Purple in the second, both with the target shape.
        shapeData = new ShapeData();
        shapeData.shape = shapeType;
        shapeData.colors.Add(ShapeColor.Blue);
        shapeData.colors.Add(ShapeColor.Red);
        shapeData.colors.Add(ShapeColor.Yellow);
        levelData.shapeList.Add(shapeData);

        shapeData = new ShapeData();
        shapeData.shape = shapeType;
        shapeData.colors.Add(ShapeColor.Green);
        shapeData.colors.Add(ShapeColor.Orange);
        shapeData.colors.Add(ShapeColor.Purple);
        levelData.shapeList.Add(shapeData);

        // Level 3: Just the basic colour shape of the selected shape with colours separated. Fake shape is added for extra difficulty (shape after).
        levelData = practiceLevelList.levelList[2];

        shapeData = new ShapeData();
        shapeData.shape = shapeType;
        shapeData.colors.Add(ShapeColor.Blue);
        shapeData.colors.Add(ShapeColor.Red);
        shapeData.colors.Add(ShapeColor.Yellow);
        levelData.shapeList.Add(shapeData);

        shapeData = new ShapeData();
        shapeData.shape = shapeType;
        shapeData.colors.Add(ShapeColor.Green);
        shapeData.colors.Add(ShapeColor.Orange);
        shapeData.colors.Add(ShapeColor.Purple);
        levelData.shapeList.Add(shapeData);

        shapeData = new ShapeData();
        // The decoy gets its shape from GetRandomShapeEnum with the target shape passed in. It
        // carries all six colours in one entry and is marked fakeShape, unlike the two real groups
        // above.
        shapeData.shape = EnumHelper.GetRandomShapeEnum(shapeType);
        shapeData.colors.Add(ShapeColor.Blue);
        shapeData.colors.Add(ShapeColor.Red);
        shapeData.colors.Add(ShapeColor.Yellow);
        shapeData.colors.Add(ShapeColor.Green);
        shapeData.colors.Add(ShapeColor.Orange);
        shapeData.colors.Add(ShapeColor.Purple);
        shapeData.fakeShape = true;
        levelData.shapeList.Add(shapeData);

        // Level 4: Just the basic colour shape of the selected shape with colours separated. Two fake shapes are added for extra difficulty.
        levelData = practiceLevelList.levelList[3];

        shapeData = new ShapeData();
        shapeData.shape = shapeType;
        shapeData.colors.Add(ShapeColor.Blue);
        shapeData.colors.Add(ShapeColor.Red);
        shapeData.colors.Add(ShapeColor.Yellow);
        levelData.shapeList.Add(shapeData);

        shapeData = new ShapeData();
        shapeData.shape = shapeType;
        shapeData.colors.Add(ShapeColor.Green);
        shapeData.colors.Add(ShapeColor.Orange);
        shapeData.colors.Add(ShapeColor.Purple);
        levelData.shapeList.Add(shapeData);

        shapeData = new ShapeData();
        // Each decoy draws its shape separately, and nothing here compares the two decoys, so they
        // may or may not share a shape.
        shapeData.shape = EnumHelper.GetRandomShapeEnum(shapeType);
        shapeData.colors.Add(ShapeColor.Blue);
        shapeData.colors.Add(ShapeColor.Red);
        shapeData.colors.Add(ShapeColor.Yellow);
        shapeData.colors.Add(ShapeColor.Green);
        shapeData.colors.Add(ShapeColor.Orange);
        shapeData.colors.Add(ShapeColor.Purple);
        shapeData.fakeShape = true;
        levelData.shapeList.Add(shapeData);

        shapeData = new ShapeData();
        shapeData.shape = EnumHelper.GetRandomShapeEnum(shapeType);
        shapeData.colors.Add(ShapeColor.Blue);
        shapeData.colors.Add(ShapeColor.Red);
        shapeData.colors.Add(ShapeColor.Yellow);
        shapeData.colors.Add(ShapeColor.Green);
        shapeData.colors.Add(ShapeColor.Orange);
        shapeData.colors.Add(ShapeColor.Purple);
        shapeData.fakeShape = true;
        levelData.shapeList.Add(shapeData);

        // Level 5: All shapes and colours, but still grouped by shape and has some extra shapes.
        levelData = practiceLevelList.levelList[4];

        shapeData = new ShapeData();
        shapeData.shape = shapeType;
        shapeData.colors.Add(ShapeColor.Blue);
        shapeData.colors.Add(ShapeColor.Red);
        shapeData.colors.Add(ShapeColor.Yellow);
        levelData.shapeList.Add(shapeData);

        shapeData = new ShapeData();
        shapeData.shape = shapeType;
        shapeData.colors.Add(ShapeColor.Green);
        shapeData.colors.Add(ShapeColor.Orange);
        shapeData.colors.Add(ShapeColor.Purple);
        levelData.shapeList.Add(shapeData);

        shapeData = new ShapeData();
        shapeData.shape = shapeType;
        // Level 5 adds a third real group with the extra colours Brown, White and Pink. This
        // brings the target shape to nine colours spread across three entries.
        shapeData.colors.Add(ShapeColor.Brown);
        shapeData.colors.Add(ShapeColor.White);
        shapeData.colors.Add(ShapeColor.Pink);
        levelData.shapeList.Add(shapeData);

        shapeData = new ShapeData();
        // Both decoys in this level carry all nine colours, matching the full set used by the
        // three real groups.
        shapeData.shape = EnumHelper.GetRandomShapeEnum(shapeType);
        shapeData.colors.Add(ShapeColor.Blue);
        shapeData.colors.Add(ShapeColor.Red);
        shapeData.colors.Add(ShapeColor.Yellow);
        shapeData.colors.Add(ShapeColor.Green);
        shapeData.colors.Add(ShapeColor.Orange);
        shapeData.colors.Add(ShapeColor.Purple);
        shapeData.colors.Add(ShapeColor.Brown); 
        shapeData.colors.Add(ShapeColor.White);
        shapeData.colors.Add(ShapeColor.Pink);
        shapeData.fakeShape = true;
        levelData.shapeList.Add(shapeData);

        shapeData = new ShapeData();
        shapeData.shape = EnumHelper.GetRandomShapeEnum(shapeType);
        shapeData.colors.Add(ShapeColor.Blue);
        shapeData.colors.Add(ShapeColor.Red);
        shapeData.colors.Add(ShapeColor.Yellow);
        shapeData.colors.Add(ShapeColor.Green);
        shapeData.colors.Add(ShapeColor.Orange);
        shapeData.colors.Add(ShapeColor.Purple);
        shapeData.colors.Add(ShapeColor.Brown);
        shapeData.colors.Add(ShapeColor.White);
        shapeData.colors.Add(ShapeColor.Pink);
        shapeData.fakeShape = true;
        levelData.shapeList.Add(shapeData);
    }

    /// <summary>
    /// Keeps one colour fixed and varies the shapes. Real entries each hold only shapeColor. Decoys
    /// hold one colour from EnumHelper.GetRandomShapeColorEnum(shapeColor) and a shape drawn with
    /// no argument. Entry counts for levels 1 to 5 are 1, 2, 3, 4 and 5, of which 0, 0, 1, 2 and 2
    /// are decoys.
    /// </summary>
    public void SetPracticeLevelsForColor(ShapeColor shapeColor)
    {
        ClearPracticeLevelList();

        // Level 1: Just one shape in the selected colour
        LevelData levelData = practiceLevelList.levelList[0];
        ShapeData shapeData = new ShapeData();
        // With no argument, the shape of each level's first entry is drawn without reference to
        // any other entry.
        shapeData.shape = EnumHelper.GetRandomShapeEnum();
        shapeData.colors.Add(shapeColor);
        levelData.shapeList.Add(shapeData);

        // Level 2: Two different shapes in the selected colour.
        levelData = practiceLevelList.levelList[1];

        shapeData = new ShapeData();
        shapeData.shape = EnumHelper.GetRandomShapeEnum();
        shapeData.colors.Add(shapeColor);
        levelData.shapeList.Add(shapeData);

        shapeData = new ShapeData();
        // shapeList[0] is the entry added just above only because ClearPracticeLevelList emptied
        // this level first. That first entry's shape is passed in for this second draw.
        shapeData.shape = EnumHelper.GetRandomShapeEnum(levelData.shapeList[0].shape);
        shapeData.colors.Add(shapeColor);
        levelData.shapeList.Add(shapeData);

        // Level 3: Two different shapes in the selected colour mix with one shape with a different colour.
        levelData = practiceLevelList.levelList[2];

        shapeData = new ShapeData();
        shapeData.shape = EnumHelper.GetRandomShapeEnum();
        shapeData.colors.Add(shapeColor);
        levelData.shapeList.Add(shapeData);

        shapeData = new ShapeData();
        shapeData.shape = EnumHelper.GetRandomShapeEnum(levelData.shapeList[0].shape);
        shapeData.colors.Add(shapeColor);
        levelData.shapeList.Add(shapeData);

        shapeData = new ShapeData();
        shapeData.shape = EnumHelper.GetRandomShapeEnum();
        // The decoy's colour comes from GetRandomShapeColorEnum with shapeColor passed in. Its
        // shape is drawn with no argument, so it is not compared with the real shapes.
        shapeData.colors.Add(EnumHelper.GetRandomShapeColorEnum(shapeColor));
        shapeData.fakeShape = true;
        levelData.shapeList.Add(shapeData);

        // Level 4: Two different shapes in the selected colour mix with two shapes with a different colour.
        levelData = practiceLevelList.levelList[3];

        shapeData = new ShapeData();
        shapeData.shape = EnumHelper.GetRandomShapeEnum();
        shapeData.colors.Add(shapeColor);
        levelData.shapeList.Add(shapeData);

        shapeData = new ShapeData();
        shapeData.shape = EnumHelper.GetRandomShapeEnum(levelData.shapeList[0].shape);
        shapeData.colors.Add(shapeColor);
        levelData.shapeList.Add(shapeData);

        shapeData = new ShapeData();
        shapeData.shape = EnumHelper.GetRandomShapeEnum();
        shapeData.colors.Add(EnumHelper.GetRandomShapeColorEnum(shapeColor));
        shapeData.fakeShape = true;
        levelData.shapeList.Add(shapeData);

        shapeData = new ShapeData();
        shapeData.shape = EnumHelper.GetRandomShapeEnum();
        shapeData.colors.Add(EnumHelper.GetRandomShapeColorEnum(shapeColor));
        shapeData.fakeShape = true;
        levelData.shapeList.Add(shapeData);

        // Level 5: Three different shapes in the selected colour mix with two shapes with a different colour.
        levelData = practiceLevelList.levelList[4];

        shapeData = new ShapeData();
        shapeData.shape = EnumHelper.GetRandomShapeEnum();
        shapeData.colors.Add(shapeColor);
        levelData.shapeList.Add(shapeData);

        shapeData = new ShapeData();
        shapeData.shape = EnumHelper.GetRandomShapeEnum(levelData.shapeList[0].shape);
        shapeData.colors.Add(shapeColor);
        levelData.shapeList.Add(shapeData);

        shapeData = new ShapeData();
        // The third real shape is drawn at least once, each time passing the first entry's shape.
        // It is redrawn for as long as it equals the second entry's shape, so a draw that repeats
        // shapeList[1].shape triggers another try.
        do
        {
            shapeData.shape = EnumHelper.GetRandomShapeEnum(levelData.shapeList[0].shape);
        }
        while (shapeData.shape == levelData.shapeList[1].shape);
        shapeData.colors.Add(shapeColor);
        levelData.shapeList.Add(shapeData);

        shapeData = new ShapeData();
        // As in level 4, the two decoys are drawn independently of each other and of the three
        // real entries.
        shapeData.shape = EnumHelper.GetRandomShapeEnum();
        shapeData.colors.Add(EnumHelper.GetRandomShapeColorEnum(shapeColor));
        shapeData.fakeShape = true;
        levelData.shapeList.Add(shapeData);

        shapeData = new ShapeData();
        shapeData.shape = EnumHelper.GetRandomShapeEnum();
        shapeData.colors.Add(EnumHelper.GetRandomShapeColorEnum(shapeColor));
        shapeData.fakeShape = true;
        levelData.shapeList.Add(shapeData);
    }

    /// <summary>
    /// Empties the shape list of every level in levelList, including any beyond the first five. The
    /// LevelData objects themselves are kept, so the Set methods can fill them by index.
    /// </summary>
    private void ClearPracticeLevelList()
    {
        foreach(LevelData levelData in practiceLevelList.levelList)
        {
            levelData.shapeList.Clear();
        }
    }
}
