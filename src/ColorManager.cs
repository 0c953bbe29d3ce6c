/*
 * Gives the in-game parts a grey gradient: part i gets white blended toward light grey by
 * i/(count-1), and its children get the same colour. Blocks flagged special keep the colours set
 * elsewhere. Instance holds the last awakened ColorManager.
 */
using UnityEngine;

public class ColorManager : MonoBehaviour
{
    public static ColorManager Instance;

    private void Awake()
    {
        Instance = this;
    }

    public void Colorize()
    {
        var parts = Match.Instance.InGameObjects;

        Color c1 = Color.white;
        Color c2 = new Color(0.66f, 0.66f, 0.66f);

        for (int i = 0; i < parts.Count; i++)
        {
            float value = 0;
            // With one part the divisor would be zero, so that part stays white. Example: four
            // parts get blend values 0, 1/3, 2/3 and 1.
            if (parts.Count > 1)
            {
                value = (float)i / (parts.Count - 1);
            }

            Color color = Color.Lerp(c1, c2, value);
            PuzzleObject p = parts[i].GetComponent<PuzzleObject>();
            if (!p.IsSpecialBlock)
            {
                p.StandardColor = color;
            }
            foreach (GameObject c in p.Children)
            {
                if (!c.GetComponent<PuzzleObject>().IsSpecialBlock)
                    c.GetComponent<PuzzleObject>().StandardColor = color;
            }
        }
    }
}
