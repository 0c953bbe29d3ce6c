/*
 * Level mutator that colours chosen cubes and adds win conditions for them. Up to MarkCorners
 * cubes nearest the grid corners turn red and must end on a corner. The cube nearest the centre
 * turns yellow and must end exactly at Center. Bottom-layer cubes turn green and must end at
 * height 0. Awake derives the corners and centre from the sibling Level's size,
 * OnSingleCubesCreated marks cubes before grouping, IsDone checks them, and GetInformation builds
 * the matching instruction.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[DisallowMultipleComponent]
public class MutatorMarkedCubes : MonoBehaviour, ILevelMutator
{
    public int MarkCorners = 0;
    public bool MarkCenter = false;
    public bool MarkGround = false;

    private List<GameObject> CornerCubes;
    private List<GameObject> GroundCubes;
    private GameObject CenterCube;
    private Vector3[] Corners;
    private Vector3 Center;

    private void Awake()
    {
        CornerCubes = new List<GameObject>();
        GroundCubes = new List<GameObject>();

        Level level = GetComponent<Level>();

        // Indices 0-3 are the top layer and 4-7 the bottom layer. MarkCorners takes from the start
        // of this order, so 2 marks the two top corners on the z = SizeZ - 1 side.
        Corners = new Vector3[8];
        Corners[0] = new Vector3(level.SizeX - 1, level.SizeHeight - 1, level.SizeZ - 1);
        Corners[1] = new Vector3(0, level.SizeHeight - 1, level.SizeZ - 1);
        Corners[2] = new Vector3(0, level.SizeHeight - 1, 0);
        Corners[3] = new Vector3(level.SizeX - 1, level.SizeHeight - 1, 0);
        Corners[4] = new Vector3(level.SizeX - 1, 0, level.SizeZ - 1);
        Corners[5] = new Vector3(0, 0, level.SizeZ - 1);
        Corners[6] = new Vector3(0, 0, 0);
        Corners[7] = new Vector3(level.SizeX - 1, 0, 0);

        // Integer division rounds the centre down: a 3×3×3 level gives (1,1,1), and a 4×4×4 level
        // gives (2,2,2).
        Center = new Vector3(level.SizeX / 2, level.SizeHeight / 2, level.SizeZ / 2);
    }

    public bool IsDone()
    {
        // A red cube passes on any of the eight corners, not only the one it was picked for.
        foreach (GameObject cube in CornerCubes)
        {
            if (Corners.Count(c => cube.transform.position == c) == 0)
            {
                return false;
            }
        }

        // This check is skipped when MarkCenter is off, because CenterCube stays null.
        if ((CenterCube != null) && (Center != CenterCube.transform.position))
        {
            return false;
        }

        if (MarkGround)
        {
            // Casting truncates toward zero, so any height strictly between -1 and 1 counts as the
            // bottom row.
            if (GroundCubes.Count(c => (int)c.transform.position.y == 0) != GroundCubes.Count)
            {
                return false;
            }
        }

        return true;
    }

    public void OnSingleCubesCreated(List<GameObject> cubes)
    {
        for (int i = 0; i < MarkCorners; i++)
        {
            // Find returns the first cube in list order at the minimum distance. Since CreateCube
            // places a cube on every integer cell, this is the cube sitting on the corner.
            float minDistance = cubes.Min(c => Vector3.Distance(Corners[i], c.transform.position));
            GameObject cube = cubes.Find(c => Vector3.Distance(Corners[i], c.transform.position) == minDistance);
            cube.GetComponent<PuzzleObject>().StandardColor = Color.red;
            cube.GetComponent<PuzzleObject>().TargetColor = Color.red;

            cube.GetComponent<PuzzleObject>().SpecialCornerBlock = true;

            CornerCubes.Add(cube);
        }

        if (MarkCenter)
        {
            float minDistance = cubes.Min(c => Vector3.Distance(Center, c.transform.position));

            GameObject cube = cubes.Find(c => Vector3.Distance(Center, c.transform.position) == minDistance);
            cube.GetComponent<PuzzleObject>().StandardColor = new Color(1.0f, 0.75f, 0.0f);
            cube.GetComponent<PuzzleObject>().TargetColor = new Color(1.0f, 0.75f, 0.0f);
            cube.GetComponent<PuzzleObject>().SpecialCenterBlock = true;

            CenterCube = cube;
        }

        if (MarkGround)
        {
            // The exact y == 0 test matches the cubes CreateCube placed on the lowest layer.
            List<GameObject> groundCubes = cubes.Where(c => (c.transform.position.y == 0)).ToList();
            foreach (GameObject groundCube in groundCubes)
            {
                groundCube.GetComponent<PuzzleObject>().StandardColor = new Color(0.0f, 0.75f, 0.0f);
                groundCube.GetComponent<PuzzleObject>().TargetColor = new Color(0.0f, 0.75f, 0.0f);
                groundCube.GetComponent<PuzzleObject>().SpecialGroundBlock = true;

                GroundCubes.Add(groundCube);
            }
        }
    }

    /// <summary>
    /// Example: with corners and ground marked, it returns "Put each red block in a corner and each
    /// green block in the bottom row"; with nothing marked, it returns an empty string.
    /// </summary>
    public string GetInformation()
    {
        string action = string.Empty;
        if (MarkCorners > 0)
        {
            action += "Put each red block in a corner";
        }
        if (MarkCenter)
        {
            if (action == string.Empty)
            {
                action += "Put the yellow block in the center";
            }
            else
            {
                action += " and the yellow one in the center";
            }
        }
        if (MarkGround)
        {
            if (action == string.Empty)
            {
                action += "Put each green block in the bottom row";
            }
            else
            {
                action += " and each green block in the bottom row";
            }
        }
        return action;
    }

    public void OnPartsCreated(List<PuzzleObject> parts)
    {
    }
}
