/*
 * Tracks which ground cells of a MaxRow × MaxColumn layout are taken, in two grids that
 * SwitchGridToUse alternates between. Placement picks random cells until one is free and passes
 * the middle and neighbour rules set by SetGridSpaceFindingOptions. All reads and writes go
 * through GridToUse, so switching changes which occupancy every later call sees.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class GameObjectGrid : MonoBehaviour
{
    private enum Grid
    {
        FirstGrid,
        SecondGrid
    }
    /// <summary>
    /// A new component starts on FirstGrid because the enum default is its first member; Start sets
    /// this again.
    /// </summary>
    private Grid gridToUse;

    private GameObject[,] groundGridOne = new GameObject[GameLogicConstants.MaxRow, GameLogicConstants.MaxColumn];
    private GameObject[,] groundGridTwo = new GameObject[GameLogicConstants.MaxRow, GameLogicConstants.MaxColumn];
    
    //Grid Search Flags
    private bool o_avoidMiddle = false;
    private bool o_avoidNeighbour = true;

    void Start()
    {
        ClearGrid(groundGridOne);
        ClearGrid(groundGridTwo);
        gridToUse = Grid.FirstGrid;
    }

    public void SwitchGridToUse()
    {
        switch (gridToUse)
        {
            case Grid.FirstGrid:
                gridToUse = Grid.SecondGrid;
                break;
            case Grid.SecondGrid:
                gridToUse = Grid.FirstGrid;
                break;
        }
    }
    
    public void ClearCurrentGrid()
    {
        ClearGrid(GridToUse());
    }

    public void SetGridSpaceFindingOptions(bool avoidMiddle, bool avoidNeighbour = true)
    {
        o_avoidMiddle = avoidMiddle;
        o_avoidNeighbour = avoidNeighbour;
    }

    public void FindGridSpace(GameObject gameObject, out int xPosition, out int zPosition, bool currentLevelHasTwoMachines = false)
    {
        xPosition = -1; 
        zPosition = -1;
        
        do
        {
            if (currentLevelHasTwoMachines)
            {
                //Case where only two machines are possible, in which case assign to first or last space in grid
                xPosition = UnityEngine.Random.Range(0, 2) * (GameLogicConstants.MaxRow - 1);
            }
            else
            {
                //Nominal Case
                xPosition = UnityEngine.Random.Range(0, GameLogicConstants.MaxRow);
            }
            zPosition = UnityEngine.Random.Range(0, GameLogicConstants.MaxColumn);
        } while ((GridToUse()[xPosition, zPosition] != null) || (AvoidMiddle(xPosition, zPosition)) || (AvoidNeighbour(xPosition, zPosition)));
        // The chosen cell is claimed before returning, so later searches treat it as occupied and
        // as a neighbour.
        GridToUse()[xPosition, zPosition] = gameObject;
    }


    public void FindGridSpaceForMachines(GameObject gameObject, out int xPosition, out int zPosition, bool bigMachine = false)
    {
        xPosition = -1;
        zPosition = -1;

        do
        {
            if (bigMachine)
            {
                // Both branches pick row 2 or 3, since the integer Range excludes its upper bound.
                xPosition = UnityEngine.Random.Range(2, 4);
            }
            else
            {
                //Nominal Case
                xPosition = UnityEngine.Random.Range(2,4);
            }
            // Columns 1 to 4 only, so the grid needs at least 4 rows and 5 columns.
            zPosition = UnityEngine.Random.Range(1, 5);
        } while ((GridToUse()[xPosition, zPosition] != null) || (AvoidMiddle(xPosition, zPosition)) || (AvoidNeighbour(xPosition, zPosition)));
        GridToUse()[xPosition, zPosition] = gameObject;
    }

    public void FindObjectReference(GameObject gameObject, out int xPosition, out int zPosition)
    {
        xPosition = 0;
        zPosition = 0;
        for (xPosition = 0; xPosition < GameLogicConstants.MaxRow; ++xPosition)
        {
            for (zPosition = 0; zPosition < GameLogicConstants.MaxColumn; ++zPosition)
            {
                // Matching is by reference in the active grid only.
                if (GridToUse()[xPosition, zPosition] == gameObject)
                {
                    return;
                }
            }
        }
        // When nothing matches, the loops leave xPosition at MaxRow and zPosition at MaxColumn.
        Debug.LogWarning("Object Reference Not Found In Grid");
    }
    
    private bool AvoidMiddle(int x, int z)
    {
        if (o_avoidMiddle)
        {
            // The middle is the two cells (2,2) and (2,3).
            if ((x == 2) && (z == 2) ||
             (x == 2) && (z == 3))
            {
                return true;
            }
        }
        return false;
    }

    private bool AvoidNeighbour(int x, int z)
    {
        if (o_avoidNeighbour)
        {
            // Any occupant directly above, below, left or right blocks a cell; bounds checks keep
            // edge cells from indexing outside the grid.
            if ((x > 0) && (GridToUse()[x - 1, z] != null))
            {
                return true;
            }
            if ((x < (GameLogicConstants.MaxRow-1)) && (GridToUse()[x + 1, z] != null))
            {
                return true;
            }
            if ((z > 0) && (GridToUse()[x, z - 1] != null))
            {
                return true;
            }
            if ((z < (GameLogicConstants.MaxColumn - 1)) && (GridToUse()[x, z + 1] != null))
            {
                return true;
            }
            // Diagonal cells block only when their occupant is tagged Machine, so other objects
            // may sit corner to corner.
            if ((x > 0) && (z > 0) && (GridToUse()[x - 1, z - 1] != null) && (GridToUse()[x - 1, z - 1].CompareTag("Machine")))
            {
                return true;
            }
            if ((x > 0) && (z < (GameLogicConstants.MaxColumn - 1)) && (GridToUse()[x - 1, z + 1] != null) && (GridToUse()[x - 1, z + 1].CompareTag("Machine")))
            {
                return true;
            }
            if ((x < (GameLogicConstants.MaxRow - 1)) && (z > 0) && (GridToUse()[x + 1, z - 1] != null) && (GridToUse()[x + 1, z - 1].CompareTag("Machine")))
            {
                return true;
            }
            if ((x < (GameLogicConstants.MaxRow - 1)) && (z < (GameLogicConstants.MaxColumn - 1)) && (GridToUse()[x + 1, z + 1] != null) && (GridToUse()[x + 1, z + 1].CompareTag("Machine")))
            {
                return true;
            }
        }
        return false;        
    }

    private GameObject[,] GridToUse()
    {
        switch (gridToUse)
        {
            case Grid.FirstGrid:
                return groundGridOne;
            case Grid.SecondGrid:
                return groundGridTwo;
        }
        return null;
    }


    private void ClearGrid(GameObject[,] gridToClear)
    {
        for (int i = 0; i < GameLogicConstants.MaxRow; ++i)
        {
            for (int j = 0; j < GameLogicConstants.MaxColumn; ++j)
            {
                gridToClear[i, j] = null;
            }
        }
    }
}
