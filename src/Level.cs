/*
 * Builds a puzzle from a SizeX by SizeHeight by SizeZ block of unit cubes, groups the cubes into
 * random connected parts of up to MaxPartSize cubes, and judges when every grid cell is filled
 * again. CreateCube spawns the grid, then CreateParts groups the objects Match lists as in game.
 * Attached ILevelMutator components are called after each step and also get a vote in IsDone.
 * Cubes become one part by being reparented under a randomly picked parent cube.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[DisallowMultipleComponent]
public class Level : MonoBehaviour
{
    public int SizeX;
    public int SizeZ;
    public int SizeHeight;

    public int MaxPartSize;


    /// <summary>
    /// Checks each integer cell (x, y, z) inside the size for a cube whose world position equals it
    /// exactly, so cubes must sit on whole-number positions. Then every mutator must also report
    /// done. A size of zero on any axis skips straight to the mutators.
    /// </summary>
    public bool IsDone
    {
        get
        {
            List<GameObject> cubes = Match.Instance.InGameObjectsAll;
            for (int y = 0; y < SizeHeight; y++)
            {
                for (int x = 0; x < SizeX; x++)
                {
                    for (int z = 0; z < SizeZ; z++)
                    {
                        // if there are not all positions filled
                        if (cubes.Count(cube => cube.transform.position == new Vector3(x, y, z)) == 0)
                        {
                            return false;
                        }
                    }
                }
            }

            var mutators = GetComponents<ILevelMutator>();
            foreach (var mutator in mutators)
            {
                if (!mutator.IsDone())
                {
                    return false;
                }
            }

            return true;
        }
    }

#region Add Parts
    /// <summary>
    /// Cubes are placed at integer world positions from the origin, so a 2×2×2 level fills 0..1 on
    /// each axis. Mutators see the full list before any grouping.
    /// </summary>
    public List<GameObject> CreateCube()
    {
        List<GameObject> result = new List<GameObject>();

        for (int y = 0; y < SizeHeight; y++)
        {
            for (int x = 0; x < SizeX; x++)
            {
                for (int z = 0; z < SizeZ; z++)
                {
                    GameObject obj = Instantiate(Match.Instance.PrefabCube);
                    obj.transform.position = new Vector3(x, y, z);

                    result.Add(obj);
                }
            }
        }

        var mutators = GetComponents<ILevelMutator>();
        foreach (var mutator in mutators)
        {
            mutator.OnSingleCubesCreated(result);
        }

        return result;
    }

    public void CreateParts()
    {
        List<PuzzleObject> parts = new List<PuzzleObject>();

        // The pass count is re-read from the container's child count on every iteration. A pass
        // that finds no valid cube adds nothing.
        for (int i = 0; i < Match.Instance.ContainerInGame.transform.childCount; i++)
        {
            // The list is fetched again each pass, so cubes grouped in earlier passes are dropped
            // by the IsMultiple filter, and cubes already made parts are dropped too.
            List<GameObject> validPuzzleObjects = Match.Instance.InGameObjects;
            validPuzzleObjects.RemoveAll(x => x.GetComponent<PuzzleObject>().IsMultiple || parts.Contains(x.GetComponent<PuzzleObject>()));

            if (validPuzzleObjects.Count > 0)
            {
                GameObject parent = validPuzzleObjects[Random.Range(0, validPuzzleObjects.Count)];
                // Grows the part in up to MaxPartSize - 1 steps. Each step gathers the neighbours
                // of the parent and of its direct children, drops those flagged IsMultiple, and
                // attaches one at random. A step with no candidates adds nothing, so parts can end
                // smaller. Example: MaxPartSize 3 gives at most a parent plus two cubes.
                for (int j = 0; j < MaxPartSize - 1; j++)
                {
                    List<GameObject> neighbours = parent.GetComponent<PuzzleObject>().GetNeighbours();
                    foreach (Transform obj in parent.transform)
                    {
                        neighbours.AddRange(obj.GetComponent<PuzzleObject>().GetNeighbours());
                    }
                    neighbours.RemoveAll(x => x.GetComponent<PuzzleObject>().IsMultiple);

                    if (neighbours.Count > 0)
                    {
                        GameObject neighbour = neighbours[Random.Range(0, neighbours.Count)];
                        neighbour.transform.SetParent(parent.transform);
                    }
                }

                parts.Add(parent.GetComponent<PuzzleObject>());
            }
        }

        // Cubes that were never grouped become parts on their own. The Contains check keeps any
        // cube from being listed twice.
        List<GameObject> singleCubes = Match.Instance.InGameObjects;
        singleCubes.RemoveAll(x => x.GetComponent<PuzzleObject>().IsMultiple);
        foreach (GameObject cube in singleCubes)
        {
            if (!parts.Contains(cube.GetComponent<PuzzleObject>()))
            {
                parts.Add(cube.GetComponent<PuzzleObject>());
            }
        }

        // Mutators run before the random rotation, so any changes they make to parts are already
        // in place when SetRandomRotation is called on each part.
        var mutators = GetComponents<ILevelMutator>();
        foreach (var mutator in mutators)
        {
            mutator.OnPartsCreated(parts);
        }

        foreach (PuzzleObject part in parts)
        {
            part.SetRandomRotation();
        }
    }
#endregion
}
