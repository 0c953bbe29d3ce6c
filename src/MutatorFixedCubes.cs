/*
 * Level mutator that only acts after grouping, setting OnlyYRotatable on every part. It returns no
 * information text and always reports done.
 */
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent]
public class MutatorFixedCubes : MonoBehaviour, ILevelMutator
{
    public string GetInformation()
    {
        return "";
    }

    public bool IsDone()
    {
        return true;
    }

    public void OnSingleCubesCreated(List<GameObject> cubes)
    {
    }

    public void OnPartsCreated(List<PuzzleObject> parts)
    {
        foreach (PuzzleObject part in parts)
        {
            part.OnlyYRotatable = true;
        }
    }
}
