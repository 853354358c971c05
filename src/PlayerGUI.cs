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
		foreach (Renderer renderer in gui.GetComponentsInChildren<Renderer>()) {
			renderer.enabled = true;
		}
		if (gui.animation && gui.animation.clip) {
			AnimationClip bounce = gui.animation.clip;
			gui.animation[bounce.name].normalizedTime = 0.0f;
			gui.animation[bounce.name].speed = 1.0f;
			gui.animation.Play();
		}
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
		if (gui.animation && gui.animation.clip) {
			AnimationClip bounce = gui.animation.clip;
			gui.animation[bounce.name].normalizedTime = 1.0f;
			gui.animation[bounce.name].speed = -1.0f;
			gui.animation.Play();
			yield return new WaitForSeconds(gui.animation[bounce.name].length);
		}
		foreach (Renderer renderer in gui.GetComponentsInChildren<Renderer>()) {
			renderer.enabled = false;
		}
	}
}
