/*
 * Hooks a level modifier into cube and part creation, with status queries.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ILevelMutator {
    bool IsDone();
    string GetInformation();
    void OnSingleCubesCreated(List<GameObject> cubes);
    void OnPartsCreated(List<PuzzleObject> parts);
}
