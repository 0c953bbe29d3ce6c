/*
 * Keeps four translucent arrow sprites around the in-game part that the current match has
 * selected, one on each horizontal side. Update polls Match.Instance every frame and calls
 * UpdateArrows when the selection changes, when the part starts or stops rotating, or when its
 * position changes. UpdateArrows destroys all arrows while nothing is selected, while the user
 * drags or rotates, or while the part is still travelling to its move target.
 */
using System.Collections.Generic;
using UnityEngine;

public class Icon3DManager : MonoBehaviour
{
	public static Icon3DManager Instance;

	public Sprite SpriteArrow;

	List<GameObject> Arrows;

	PuzzleObject Selected;

	bool OldRotation;

	Vector3 OldPosition;

	private void Awake()
	{
		Instance = this;
		Arrows = new List<GameObject>();
	}

	private void Update()
	{
		if (Match.Instance != null)
		{
			if (Match.Instance.SelectedPartInGame != Selected)
			{
				Selected = Match.Instance.SelectedPartInGame;
				UpdateArrows(Selected);
			}

			if (Selected != null)
			{
				// Comparing with the previous frame's values redraws the arrows while the part
				// moves, so they hide mid-move and reappear once it settles.
				if (OldRotation != Selected.IsRotating || OldPosition != Selected.transform.position)
				{
					UpdateArrows(Selected);
				}

				OldRotation = Selected.IsRotating;
				OldPosition = Selected.transform.position;
			}
		}
	}

	public void UpdateArrows(PuzzleObject selected)
	{
		var hide = UserInput.Instance.TranslationAxis.magnitude > 0f && UserInput.Instance.TouchedPart != null;
		hide = hide || (UserInput.Instance.RotationAxis.magnitude > 0f);
		hide = hide || (selected != null && selected.IsRotating);
		hide = hide || (selected != null && selected.MoveTarget != selected.transform.position);

		// Arrows destroyed with their match's ContainerIcons3D are dropped, so new ones are made.
		Arrows.RemoveAll(arrow => arrow == null);

		if (selected == null || hide)
		{
			foreach (var go in Arrows)
			{
				Destroy(go);
			}

			Arrows.Clear();
		}
		else
		{
			for (var i = 0; i < 4; i++)
			{
				GameObject arrow = null;
				if (Arrows.Count < (i + 1))
				{
					arrow = new GameObject("Arrow");
					arrow.transform.SetParent(Match.Instance.ContainerIcons3D.transform);
					arrow.transform.localScale = Vector3.one * 0.75f;
					arrow.layer = 8;

					var spr = arrow.AddComponent<SpriteRenderer>();
					spr.sprite = SpriteArrow;
					spr.color = new Color(1, 1, 1, 0.5f);

					Arrows.Add(arrow);
				}
				else
				{
					arrow = Arrows[i];
				}

				// Rotating +X about Y by 0, 90, 180 and 270 degrees gives +X, -Z, -X and +Z, so
				// arrow i always sits on the same side.
				var dir = Quaternion.Euler(0f, 90 * i, 0f) * Vector3.right;
				var box = selected.Bounds;

				var size = Mathf.Max(new[] { box.size.x, box.size.y, box.size.z });
				var pos = box.center + dir * size;
				// The point lies outside the box, so ClosestPoint pulls it onto the face; a box of
				// size (2,1,1) at the origin with i = 0 gives (2,0,0), clamped to (1,0,0).
				pos = box.ClosestPoint(pos);

				arrow.transform.position = pos;
				// Forward turns to world up and the up axis to dir, so the sprite lies flat with
				// its up axis pointing outward.
				arrow.transform.LookAt(pos + Vector3.up, dir);
			}
		}
	}
}
