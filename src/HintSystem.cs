using UnityEngine;

/// <summary>
/// Sits on the player. While it stays in a volume named hintTrigger_USE, hintTrigger_JUMP,
/// hintTrigger_RIGHTFLIP or hintTrigger_LEFTFLIP, CommonAssets.hint shows that button's picture for
/// the current input device; hintTrigger_NULL or a cleared name shows none. Leaving the volume or
/// deactivate() hides it.
/// </summary>
public class HintSystem : MonoBehaviour {

	Collider mHintTrigger;
	bool bShowing = false;

	void Update() {
		// A volume destroyed while the player is inside sends no exit.
		if (bShowing && mHintTrigger == null) {
			deactivate();
		}
	}

	void OnTriggerStay(Collider other) {
		Texture hintTexture = getHintTexture(other.name);
		if (hintTexture != null) {
			mHintTrigger = other;
			show(hintTexture);
		}
		else if (other == mHintTrigger) {
			deactivate();
		}
	}

	void OnTriggerExit(Collider other) {
		if (other == mHintTrigger) {
			deactivate();
		}
	}

	public void deactivate() {
		mHintTrigger = null;
		bShowing = false;
		GameManager.commonAssets.hint.renderer.enabled = false;
	}

	void show(Texture hintTexture) {
		Renderer hintRenderer = GameManager.commonAssets.hint.renderer;
		hintRenderer.material.mainTexture = hintTexture;
		hintRenderer.enabled = true;
		bShowing = true;
	}

	Texture getHintTexture(string triggerName) {
		CommonAssets assets = GameManager.commonAssets;
		bool keyboard = GameManager.inputDevice == GameManager.KEYBOARD;
		if (triggerName == "hintTrigger_USE") {
			return keyboard ? assets.useHint_F : assets.useHint_X;
		}
		else if (triggerName == "hintTrigger_JUMP") {
			return assets.jumpHint_A;
		}
		else if (triggerName == "hintTrigger_RIGHTFLIP") {
			return keyboard ? assets.rightPageHint_E : assets.rightPageHint_RightTrigger;
		}
		else if (triggerName == "hintTrigger_LEFTFLIP") {
			return keyboard ? assets.leftPageHing_Q : assets.leftPageHint_LeftTrigger;
		}
		return null;
	}
}
