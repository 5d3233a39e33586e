/*
 * Dims the scene behind a tutorial step while keeping chosen objects visible. Highlight moves the
 * assigned map objects and prizes onto layer 9 and records them, and Unhighlight puts exactly
 * those back on layer 0. The order of calls matters: Enable clears the target arrays, the caller
 * assigns widgets, mapObjects and prizes, then FadeIn highlights them and raises the fade image's
 * alpha. FadeOut lowers it again and unhighlights when done. Every frame, Update copies the main
 * 3D camera's orthographic size onto the tutorial camera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialFade : MonoBehaviour {
	private const int DEFAULT_LAYER = 0;
	private const int TUTORIAL_LAYER = 9;

	public Camera camera3d;
	public Camera camera2d;
	public Camera tutorialCamera3d;
	public Image touchLock;
	public Transform[] widgets;
	public Map.MapObject[] mapObjects;
	public Map.Prizes.Base[] prizes;
	public Image[] touchAllowedWidgets;
	public Image fade;

	/// <summary>
	/// Holds widget and prize transforms; Unhighlight keeps only entries still found in widgets, so
	/// once widgets is null it drops them all.
	/// </summary>
	private List<Component> highlightedWidgets = new List<Component>();
	/// <summary>
	/// Tracks every object whose layer was changed, so Unhighlight restores only those and nothing
	/// else.
	/// </summary>
	private List<Map.MapObject> highlightedMapObjects = new List<Map.MapObject>();
	private List<Map.Prizes.Base> highlightedPrizes = new List<Map.Prizes.Base>();

	/// <summary>
	/// Stops any running fade tween first, so it cannot keep changing the alpha that is set to zero
	/// below.
	/// </summary>
	public void Enable() {
		// PrefabMB-4462 fix blicking
		Tween.Stop(fade);

		tutorialCamera3d.gameObject.SetActive(true);
		gameObject.SetActive(true);
		fade.gameObject.SetActive(true);
		SetFadeAlpha(0);

		// Because the targets are cleared here, they must be assigned after Enable and before
		// FadeIn.
		widgets = null;
		mapObjects = null;
		touchAllowedWidgets = null;
		prizes = null;
		highlightedWidgets.Clear();
	}

	void SetFadeAlpha(float alpha) {
		Color color = fade.color;
		color.a = alpha;
		fade.color = color;
	}

	/// <summary>
	/// Unlike Enable, this also unhighlights; widgets is nulled first, so Unhighlight empties
	/// highlightedWidgets entirely.
	/// </summary>
	public void Disable() {
		// PrefabMB-4462 fix blicking
		Tween.Stop(fade);

		tutorialCamera3d.gameObject.SetActive(false);
		gameObject.SetActive(false);
		SetFadeAlpha(0);

		widgets = null;
		mapObjects = null;
		prizes = null;
		touchAllowedWidgets = null;
		Unhighlight();
		highlightedWidgets.Clear();
	}

	/// <summary>
	/// With the arrays already null, the Unhighlight run on completion drops every tracked widget;
	/// map objects and prizes stay on layer 9 until the 0.25 s tween ends.
	/// </summary>
	public void FadeOut() {
		widgets = null;
		mapObjects = null;
		prizes = null;
		touchAllowedWidgets = null;

		TweenUUI.ImageOpacity(fade, 0.25f, 0).To(0).
		OnComplete(() => {
				Unhighlight();
				fade.gameObject.SetActive(false);
			}
		).Start();
	}

	public void FadeIn(bool fullBlack = false) {
		fade.color = new Color(fade.color.r, fade.color.g, fade.color.b, 0);
		Highlight();
		// fullBlack chooses a target alpha of 1 instead of 0.65, both reached over 0.25 s from 0.
		TweenUUI.ImageOpacity(fade, 0.25f, 0).From(0).To(fullBlack ? 1 : 0.65f).RealTime.Start();
	}

	//
	// Highlighting
	//
	public void Highlight() {
		// Restores the previous step's objects to layer 0 before applying the new set.
		Unhighlight();

		// Save original widgets' positions - fix for PrefabMB-4211
		if(widgets != null) {
			foreach(Transform widget in widgets) {
				if(widget != null) {
					Vector3 position = widget.position;
					widget.position = position;	// This is strange, but should fix weird issues with prefabs
					highlightedWidgets.Add(widget);
				}
			}
		}

		// Highlight map objects
		if(mapObjects != null) {
			foreach(Map.MapObject obj in mapObjects) {
				// Unlike widgets, map object and prize entries are not null-checked, so every
				// element must be set.
				SetLayerRecursively(obj.gameObject, TUTORIAL_LAYER);
				highlightedMapObjects.Add(obj);
			}
		}

		// Highlight prizes and their widgets
		if(prizes != null) {
			foreach(Map.Prizes.Base prize in prizes) {
				SetLayerRecursively(prize.gameObject, TUTORIAL_LAYER);
				highlightedPrizes.Add(prize);

				Vector3 position = prize.transform.position;
				prize.transform.position = position;	// This is strange, but should fix weird issues with prefabs
				highlightedWidgets.Add(prize.transform);
			}
		}
	}

	public void Unhighlight() {
		// Highlight list
		for(int i = highlightedWidgets.Count - 1; i >= 0; --i) {
			Component widget = highlightedWidgets[i];
			// The loop walks backwards so RemoveAt does not shift entries that are still to be
			// visited.
			if(widgets == null || !Array.Exists(widgets, t => t == widget)) {
				highlightedWidgets.RemoveAt(i);
			}
		}

		// Map objects
		highlightedMapObjects.ForEach(mo => SetLayerRecursively(mo.gameObject, DEFAULT_LAYER));
		highlightedMapObjects.Clear();

		// Prizes
		highlightedPrizes.ForEach(o => SetLayerRecursively(o.gameObject, DEFAULT_LAYER));
		highlightedPrizes.Clear();
	}
	#region MonoBehaviour
	void Start() {
	}

	void Update() {
		tutorialCamera3d.orthographicSize = camera3d.orthographicSize;
	}

	void SetLayerRecursively(GameObject gameObject, int layer) {
		// Passing true includes inactive children, and the root's own Transform is in the result,
		// so the whole hierarchy changes layer.
		var transforms = gameObject.GetComponentsInChildren<Transform>(true);
		foreach(var t in transforms) {
			t.gameObject.layer = layer;
		}
	}
	#endregion
}
