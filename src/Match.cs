/*
 * Loads a level and runs a single match on it. CreateMatch destroys the previous match,
 * instantiates the match prefab holding a copy of the level, and calls Setup. Setup builds the
 * ground grid and frames the camera, then a coroutine grows the finished cube layer by layer,
 * shows mutator texts, and hands the pieces back as parts. OnGameStart starts the timer and polls
 * CheckIfDone every quarter second until the level is done, which saves progress and shows the end
 * popup. Parts move between ContainerParts (layer 9, hidden except the shown one) and
 * ContainerInGame (layer 8) through TakeBack and PutInGame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using TMPro;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class Match : MonoBehaviour
{
	public static Match Instance;

	public GameObject PrefabCube;
	public GameObject PrefabQuad;

	public GameObject ContainerParts;
	public GameObject ContainerInGame;
	public GameObject ContainerGround;
	public GameObject ContainerIcons3D;

	public ParticleSystem ParticlesWin;

	public Level CurrentLevel
	{
		get; set;
	}

	public Level CurrentLevelPrefab
	{
		get; set;
	}

	public Stopwatch GameTimer
	{
		get; private set;
	}

	public MatchState State
	{
		get; private set;
	}

	/// <summary>
	/// One renderer per ground quad built in Setup1CreateGroundPlates; GroundBox unions their
	/// bounds.
	/// </summary>
	List<MeshRenderer> GroundPlates;

	public List<GameObject> InGameObjects
	{
		get
		{
			var result = new List<GameObject>();
			foreach (Transform t in ContainerInGame.transform)
			{
				result.Add(t.gameObject);
			}

			return result;
		}
	}

	/// <summary>
	/// Holds each in-game object followed by its direct children, two levels deep only.
	/// </summary>
	public List<GameObject> InGameObjectsAll
	{
		get
		{
			var result = new List<GameObject>();
			foreach (Transform t in ContainerInGame.transform)
			{
				result.Add(t.gameObject);

				foreach (Transform t2 in t)
				{
					result.Add(t2.gameObject);
				}
			}

			return result;
		}
	}

	/// <summary>
	/// Returns the first active child of the parts container, or null when none is active.
	/// </summary>
	public GameObject SelectedPart
	{
		get
		{
			foreach (Transform t in ContainerParts.transform)
			{
				if (t.gameObject.activeSelf)
				{
					return t.gameObject;
				}
			}

			return null;
		}
	}

	public PuzzleObject SelectedPartInGame
	{
		get; private set;
	}

	public Bounds GroundBox
	{
		get
		{
			// With no plates this stays a zero-size box at the origin; otherwise it starts from
			// the first plate's bounds, so the origin is not swept in.
			var result = new Bounds();
			bool firstEncapsulation = true;

			foreach (Renderer rend in GroundPlates)
			{
				if (firstEncapsulation)
				{
					result = rend.bounds;
				}
				else
				{
					result.Encapsulate(rend.bounds);
				}

				firstEncapsulation = false;
			}

			return result;
		}
	}

	public Bounds InGameBox
	{
		get
		{
			var result = new Bounds();
			bool firstEncapsulation = true;

			foreach (Transform child in ContainerInGame.transform)
			{
				// Each in-game child must carry a PuzzleObject; an empty container yields a
				// zero-size box at the origin.
				var childBounds = child.GetComponent<PuzzleObject>().Bounds;

				if (firstEncapsulation)
				{
					result = childBounds;
				}
				else
				{
					result.Encapsulate(childBounds);
				}

				firstEncapsulation = false;
			}

			return result;
		}
	}

	/// <summary>
	/// Destroying the old match first means Instance points to the new match once its Awake runs
	/// during Instantiate.
	/// </summary>
	public static void CreateMatch(GameObject level)
	{
		// Clear scene
		if (Instance != null)
		{
			Destroy(Instance.gameObject);
		}

		if (Background.Instance != null)
		{
			Destroy(Background.Instance.gameObject);
		}

		UIPopups.Instance.CloseAll();
		UIStatic.Instance.Activate();

		// Enable all cameras
		PartsCamera.Instance.gameObject.SetActive(true);
		MainCamera.Instance.gameObject.SetActive(true);

		PartsCamera.Instance.Cam.Render();

		// Create match
		var match = Instantiate(Loader.Instance.PrefabMatch);
		var lvl = Instantiate(level, match.transform).GetComponent<Level>();

		// The prefab's Level is kept as the key for save state and for finding the next level,
		// while CurrentLevel is the live copy.
		match.GetComponent<Match>().CurrentLevelPrefab = level.GetComponent<Level>();
		match.GetComponent<Match>().CurrentLevel = lvl;

		match.GetComponent<Match>().Setup();
	}

	private void Awake()
	{
		Instance = this;

		State = MatchState.None;

		GameTimer = new Stopwatch();
		GroundPlates = new List<MeshRenderer>();
	}

	void Setup()
	{
		PanelButtons.Instance.DisableAllButtons();

		PanelCamRotate.Instance.gameObject.SetActive(false);

		Setup1CreateGroundPlates();
		Setup2SetCamera();
		// Setup returns at once; the rest of the setup and the game start run later from this
		// coroutine.
		StartCoroutine(Setup3CubePreview());
	}

	void Setup1CreateGroundPlates()
	{
		for (int x = 0; x < CurrentLevel.SizeX; x++)
		{
			for (int z = 0; z < CurrentLevel.SizeZ; z++)
			{
				GameObject quad = Instantiate(PrefabQuad, ContainerGround.transform);
				// Cell (x, z) gets a quad half a unit below the height-0 layer; the 0.95 scale
				// leaves gaps between plates.
				quad.transform.position = new Vector3(x, -0.5f, z);
				quad.transform.localScale = Vector3.one * 0.95f;
				GroundPlates.Add(quad.GetComponent<MeshRenderer>());
			}
		}
	}

	void Setup2SetCamera()
	{
		// For sizes 3, 3 and 4 the camera sits at (4,4,4) and looks at the origin.
		int maxSize = Mathf.Max(new[] { CurrentLevel.SizeX, CurrentLevel.SizeZ, CurrentLevel.SizeHeight });

		MainCamera.Instance.transform.position = Vector3.one * maxSize;
		MainCamera.Instance.transform.forward = -MainCamera.Instance.transform.position.normalized;

		// The box starts as a unit box at the origin and grows to cover all ground quads; its
		// largest side becomes the orthographic size.
		var box = new Bounds(Vector3.zero, Vector3.one);
		foreach (Renderer r in ContainerGround.GetComponentsInChildren<Renderer>())
		{
			box.Encapsulate(r.bounds);
		}
		MainCamera.Instance.Cam.orthographicSize = Mathf.Max(new[] { box.size.x, box.size.y, box.size.z });
		MainCamera.Instance.OrthoSize = MainCamera.Instance.Cam.orthographicSize;

		GlobalLight.Instance.transform.forward = new Vector3(1, -1, -1);
	}

	IEnumerator Setup3CubePreview()
	{
		yield return null;

		// Spawn complete cube
		foreach (GameObject cube in CurrentLevel.CreateCube())
		{
			PutInGame(cube, false);
			// Zero scale hides each cube until its layer's animation grows it.
			cube.transform.localScale = Vector3.zero;
		}

		yield return new WaitForSeconds(1f);
		PanelHUD.Instance.TopText.gameObject.SetActive(true);
		PanelHUD.Instance.TopText.text = "Build this cube:";

		var watch = new Stopwatch();
		watch.Start();
		// Waits up to one second, or until a click.
		while (watch.Elapsed.Seconds < 1 && !Input.GetKeyDown(KeyCode.Mouse0))
		{
			yield return null;
		}

		// Show animation
		for (int y = 0; y < CurrentLevel.SizeHeight; y++)
		{
			float t = 0f;
			bool breakLoop = false;
			// Grows every cube whose height equals y from scale 0 to 1 over about a second; a
			// click jumps t to 1. The loop ends on the first frame in which no cube at that height
			// is still below full scale.
			while (!breakLoop)
			{
				breakLoop = true;

				t = Mathf.Clamp(t + 1f * Time.deltaTime, 0f, 1f);

				// User input
				if (Input.GetKeyDown(KeyCode.Mouse0))
				{
					t = 1f;
				}

				var newScale = new Vector3(t, t, t);
				if (newScale.x > 1f)
				{
					newScale = Vector3.one;
				}

				foreach (Transform child in ContainerInGame.transform)
				{
					if (child.transform.position.y == y)
					{
						if (child.transform.localScale.x < 1f)
						{
							breakLoop = false;
							child.localScale = newScale;
						}
					}
				}

				yield return null;
			}

			yield return new WaitForSeconds(0.5f);
		}

		bool mutatorTextShown = false;
		var mutators = CurrentLevel.GetComponents<ILevelMutator>();
		if (mutators.Length > 0)
		{
			foreach (var mutator in mutators)
			{
				var info = mutator.GetInformation().Trim();
				if (info != string.Empty)
				{
					PanelHUD.Instance.TopText.text = info;
					mutatorTextShown = true;

					watch = new Stopwatch();
					watch.Start();
					while (watch.Elapsed.Seconds < 3 && !Input.GetKeyDown(KeyCode.Mouse0))
					{
						yield return null;
					}
					// The click that ends this text stays down for the rest of the frame; the next
					// text waits for a frame of its own so that click does not end it too.
					yield return null;
				}
			}
		}

		if (!mutatorTextShown)
		{
			// The half-second pause is used only when no mutator text was shown.
			yield return new WaitForSeconds(0.5f);
		}

		PanelHUD.Instance.TopText.text = string.Empty;
		PanelHUD.Instance.TopText.gameObject.SetActive(false);
		Setup4CreateParts();
	}

	void Setup4CreateParts()
	{
		CurrentLevel.CreateParts();

		// Remove cube from the scene and set it back to the lobby
		var cube = new List<GameObject>();
		foreach (Transform child in ContainerInGame.transform)
		{
			cube.Add(child.gameObject);
		}

		foreach (var obj in cube)
		{
			TakeBack(obj);
		}

		// Shows the first part; this requires the parts container to have at least one child.
		ContainerParts.transform.GetChild(0).gameObject.SetActive(true);

		OnGameStart();
	}

	void OnGameStart()
	{
		State = MatchState.Running;
		GameTimer.Start();

		PanelButtons.Instance.ActivateAllButtons();
		PanelCamRotate.Instance.gameObject.SetActive(true);
		UserInput.Instance.Active = true;

		// The method is invoked by name, so the string here and in CancelInvoke must match the
		// method name.
		InvokeRepeating("CheckIfDone", 0f, 0.25f);
	}

	void CheckIfDone()
	{
		if (CurrentLevel.IsDone)
		{
			CancelInvoke("CheckIfDone");
			StartCoroutine(OnGameSucceeded());
		}
	}

	IEnumerator OnGameSucceeded()
	{
		PanelCamRotate.Instance.gameObject.SetActive(false);
		UserInput.Instance.Active = false;

		if (SelectedPartInGame != null)
		{
			SelectPart(SelectedPartInGame, false);
		}

		GameTimer.Stop();

		LevelSaveState state = SaveGame.Instance.GetState(CurrentLevelPrefab);
		bool newBestTime = false;
		// Computed before state.Done is set below: a first completion, a missing best time, or a
		// faster run all count as a new best.
		if (!state.Done || state.BestTime == null || GameTimer.Elapsed < state.BestTime)
		{
			newBestTime = true;
		}

		ParticlesWin.Stop();
		ParticlesWin.transform.position = InGameBox.center;
		var shape = ParticlesWin.shape;
		// The emission shape is stretched to the level's width, height and depth, centred on the
		// assembled parts.
		shape.scale = new Vector3(CurrentLevel.SizeX, CurrentLevel.SizeHeight, CurrentLevel.SizeZ);
		ParticlesWin.gameObject.SetActive(true);

		yield return new WaitForSeconds(1f);
		PanelHUD.Instance.TopText.gameObject.SetActive(true);
		PanelHUD.Instance.TopText.text = "Well done!";

		yield return new WaitForSeconds(2f);
		PanelHUD.Instance.TopText.text = string.Empty;
		PanelHUD.Instance.TopText.gameObject.SetActive(false);

		var popup = UIPopups.Instance.Create<PopupLevelEnd>();

		state.Done = true;
		if (newBestTime)
		{
			state.BestTime = GameTimer.Elapsed;
		}

		SaveGame.Instance.Save();

		// On the last level, back shows a congratulation popup first, and the ad and main menu
		// follow only when that popup closes.
		popup.BackClicked = () =>
		{
			if (SaveGame.Instance.GetNextLevel(CurrentLevelPrefab) == null)
			{
				popup.Close();
				var popup2 = UIPopups.Instance.Create<PopupInfo>();
				popup2.Show("Congratulations!\n\nYou completed all levels.");
				popup2.Closed = () =>
				{
					AdManager.Instance.ForceShowAd(null);
					Loader.Instance.GoToMainMenu();
				};
			}
			else
			{
				AdManager.Instance.ForceShowAd(null);
				Loader.Instance.GoToMainMenu();
			}
		};

		// Forced ad on success
		popup.NextClicked = () =>
		{
			AdManager.Instance.ForceShowAd(ForceExitToCube);
		};

		// Runs after the ad; CreateMatch destroys this match and starts the next level, and
		// nothing happens if there is none.
		void ForceExitToCube()
		{
			if (SaveGame.Instance.GetNextLevel(CurrentLevelPrefab) != null)
			{
				CreateMatch(SaveGame.Instance.GetNextLevel(CurrentLevelPrefab).gameObject);
			}
		}
	}

	/// <summary>
	/// Deselects the part, parks it hidden at the origin under the parts container on layer 9, and
	/// resets non-special colours to white; only direct children get the new layer.
	/// </summary>
	public void TakeBack(GameObject obj)
	{
		SelectPart(obj.GetComponent<PuzzleObject>(), false);
		obj.transform.SetParent(ContainerParts.transform);
		obj.transform.position = Vector3.zero;
		obj.layer = 9;
		foreach (Transform child in obj.transform)
		{
			child.gameObject.layer = 9;
		}
		obj.SetActive(false);

		// If there's only this single object in parts in game, it means
		// that it's the last one to put back in game, so we set it active right
		// not (instead of doing it after a click).
		if (ContainerParts.transform.childCount == 1)
		{
			obj.SetActive(true);
		}

		PartsCamera.Instance.UpdateTransform();

		// Refresh part colors
		PuzzleObject pObj = obj.GetComponent<PuzzleObject>();
		if (!pObj.IsSpecialBlock)
		{
			pObj.StandardColor = Color.white;
		}

		foreach (GameObject child in pObj.Children)
		{
			if (!child.GetComponent<PuzzleObject>().IsSpecialBlock)
			{
				child.GetComponent<PuzzleObject>().StandardColor = Color.white;
			}
		}

		ColorManager.Instance.Colorize();
	}

	public void PutInGame(GameObject obj, bool smartPos = true)
	{
		// When obj is the part currently shown, its sibling index is remembered so the part that
		// slides into that slot is shown next.
		int lastSelectedIndex = -1;
		if (SelectedPart == obj)
		{
			lastSelectedIndex = obj.transform.GetSiblingIndex();
		}

		// InGameBox is read before obj is reparented, so it excludes obj; a box centred at y 0.5
		// with extent 1 gives round(1.6) = 2, and an empty scene gives round(0.1) = 0.
		float yTarget = Mathf.Round(InGameBox.center.y + InGameBox.extents.y + 0.1f);
		obj.transform.SetParent(ContainerInGame.transform);

		if (smartPos)
		{
			var extY = obj.GetComponent<PuzzleObject>().ExtentDown;
			obj.transform.position = Vector3.up * (yTarget + extY);
			ColorManager.Instance.Colorize();
		}

		// Move is called even without smart placement, with the object's current position as the
		// target.
		obj.GetComponent<PuzzleObject>().Move(obj.transform.position);

		obj.layer = 8;
		foreach (Transform child in obj.transform)
		{
			child.gameObject.layer = 8;
		}

		obj.SetActive(true);

		if (lastSelectedIndex != -1 && ContainerParts.transform.childCount > 0)
		{
			// If obj was the last of four parts, index 3 is clamped to 2 among the three that
			// remain.
			lastSelectedIndex = Mathf.Clamp(lastSelectedIndex, 0, ContainerParts.transform.childCount - 1);
			ContainerParts.transform.GetChild(lastSelectedIndex).gameObject.SetActive(true);
		}

		PartsCamera.Instance.UpdateTransform();
	}

	public void SelectPart(PuzzleObject obj, bool selected)
	{
		// Clears Selected on the in-game parts before setting obj's own flag below.
		foreach (Transform t in ContainerInGame.transform)
		{
			if (t.gameObject != obj)
			{
				t.GetComponent<PuzzleObject>().Selected = false;
			}
		}

		obj.Selected = selected;
		PanelHUD.Instance.HUDRotation.SetActive(selected);
		if (selected)
		{
			SelectedPartInGame = obj;
		}
		else if (SelectedPartInGame == obj)
		{
			SelectedPartInGame = null;
		}
	}
}
