/*
 * Spawns twenty copies of its first child cube at random positions and rotations, then each frame
 * moves them along stored unit directions, spins them, and bounces them off the edges of a
 * rectangle. The Screen rect is recomputed from the UI camera's aspect and the ad banner height,
 * so the bounce area shrinks when a banner shows. Cubes and Directions are parallel lists, and
 * index i of one matches index i of the other. Instance points at the most recently awakened
 * Background.
 */
using UnityEngine;
using System.Collections.Generic;

public class Background : MonoBehaviour
{
    public static Background Instance;

    private GameObject PrefabCube;
    private List<GameObject> Cubes;
    private List<Vector3> Directions;

    /// <summary>
    /// The rect is 10 units wide and 10/aspect tall, scaled by the share of screen height the
    /// banner leaves free; y shifts it so the bottom edge stays and the top edge drops. Example:
    /// aspect 0.5 and a banner of 10% give full height 20, height 18, y = (20 - 18) / -2 = -1, so
    /// the vertical range is -10 to 8.
    /// </summary>
    private Rect Screen
    {
        get
        {
            float axisScale = 1 - AdManager.Instance.CurrentBannerHeight / UnityEngine.Screen.currentResolution.height;
            float height = 10 * axisScale / UICamera.Instance.Cam.aspect;
            float y = ((10 / UICamera.Instance.Cam.aspect) - height) / -2;
            return new Rect(0, y, 10, height);
        }
    }

    private void Awake()
    {
        Instance = this;

        PrefabCube = transform.GetChild(0).gameObject;
        // The template stays hidden; each clone is activated only after it has been placed and
        // rotated.
        PrefabCube.SetActive(false);

        Cubes = new List<GameObject>();
        Directions = new List<Vector3>();

        for (int i = 0; i < 20; i++)
        {
            GameObject cube = Instantiate(PrefabCube, transform);

            Vector3 position = new Vector3(Random.Range(-Screen.width / 2, Screen.width / 2), Random.Range(-Screen.height / 2, Screen.height / 2), 0);
            cube.transform.localPosition = position;

            Quaternion rotation = Quaternion.Euler(Random.Range(0f, 360f), Random.Range(0f, 360f), Random.Range(0f, 360f));
            cube.transform.rotation = rotation;

            cube.SetActive(true);

            Cubes.Add(cube);
        }

        // Each cube starts moving straight away from the local origin; a cube spawned exactly at
        // the origin would have a zero direction, so it gets a random direction in the XY plane
        // instead.
        foreach (GameObject cube in Cubes)
        {
            Vector3 direction = cube.transform.localPosition.normalized;
            if (direction == Vector3.zero)
            {
                direction = Quaternion.Euler(0, 0, Random.Range(0f, 360f)) * Vector3.up;
                direction.Normalize();
            }

            Directions.Add(direction);
        }
    }

#region Unity
    private void Update()
    {
        Rect screen = Screen;

        for (int i = 0; i < Cubes.Count; i++)
        {
            Transform cube = Cubes[i].transform;

            // Speed is 2 units per second in world space; the spin axis is the direction turned
            // -90° about Z, at right angles to the motion in the XY plane, at 100 degrees per
            // second.
            cube.Translate(Directions[i] * Time.deltaTime * 2, Space.World);
            Vector3 axis = Quaternion.Euler(0, 0, -90) * Directions[i];
            cube.Rotate(axis, 100 * Time.deltaTime, Space.World);

            // Each edge check clamps the cube back onto that edge and mirrors the direction across
            // it. Example: direction (-0.6, 0.8, 0) at the left edge reflects to (0.6, 0.8, 0).
            if (cube.localPosition.x < -screen.width / 2)
            {
                cube.localPosition = new Vector3(-screen.width / 2, cube.localPosition.y, cube.localPosition.z);
                Directions[i] = Vector3.Reflect(Directions[i], Vector3.right);
                Directions[i].Normalize();
            }
            if (cube.localPosition.x > screen.width / 2)
            {
                cube.localPosition = new Vector3(screen.width / 2, cube.localPosition.y, cube.localPosition.z);
                Directions[i] = Vector3.Reflect(Directions[i], Vector3.left);
                Directions[i].Normalize();
            }
            // The vertical limits add the rect's y offset, so the bounce follows the banner-shrunk
            // area.
            if (cube.localPosition.y < -screen.height / 2 + screen.y)
            {
                cube.localPosition = new Vector3(cube.localPosition.x, -screen.height / 2 + screen.y, cube.localPosition.z);
                Directions[i] = Vector3.Reflect(Directions[i], Vector3.up);
                Directions[i].Normalize();
            }
            if (cube.localPosition.y > screen.height / 2 + screen.y)
            {
                cube.localPosition = new Vector3(cube.localPosition.x, screen.height / 2 + screen.y, cube.localPosition.z);
                Directions[i] = Vector3.Reflect(Directions[i], Vector3.down);
                Directions[i].Normalize();
            }
        }
    }
#endregion
}
