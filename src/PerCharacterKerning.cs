/*
 * Serializable pair of a character, stored as a string, and its kerning value; GetChar reads index
 * 0, so First must be non-empty.
 */
using UnityEngine;

[System.Serializable]
public class PerCharacterKerning {
	public float Second;
	public string First = string.Empty;

	public PerCharacterKerning(string character, float kerning) {
		First = character;
		Second = kerning;
	}

	public PerCharacterKerning(char character, float kerning) {
		First = string.Empty + character;
		Second = kerning;
	}

	public char GetChar() {
		return First[0];
	}

	public float GetKerningValue() {
		return Second;
	}
}
