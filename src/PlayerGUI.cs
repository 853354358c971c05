using UnityEngine;
using System.Collections;

/// <summary>
/// Sits on the main camera and brings the HUD under CommonAssets.guiCamera in and out: its
/// renderers show, and its animation clip plays forward to bounce in; to bounce out the clip plays
/// backward from its end and the renderers hide once it is over.
/// </summary>
public class PlayerGUI : MonoBehaviour {

	public void bounceIn() {
		Transform gui = GameManager.commonAssets.guiCamera;
		if (!gui) {
			return;
		}
		// A bounce out still running must not hide the HUD afterwards.
		StopAllCoroutines();
		showRenderers(gui, true);
		playBounce(gui, 0.0f, 1.0f);
	}

	public void bounceOut() {
		if (!GameManager.commonAssets.guiCamera) {
			return;
		}
		StopAllCoroutines();
		StartCoroutine(disappear());
	}

	IEnumerator disappear() {
		Transform gui = GameManager.commonAssets.guiCamera;
		if (playBounce(gui, 1.0f, -1.0f)) {
			yield return new WaitForSeconds(gui.animation.clip.length);
		}
		showRenderers(gui, false);
	}

	// Plays the HUD's clip from that point (0..1) at that speed; false when it has none.
	bool playBounce(Transform gui, float from, float speed) {
		if (!gui.animation || !gui.animation.clip) {
			return false;
		}
		AnimationState bounce = gui.animation[gui.animation.clip.name];
		bounce.normalizedTime = from;
		bounce.speed = speed;
		gui.animation.Play();
		return true;
	}

	void showRenderers(Transform gui, bool shown) {
		foreach (Renderer renderer in gui.GetComponentsInChildren<Renderer>()) {
			renderer.enabled = shown;
		}
	}
}
