using UnityEngine;

/// <summary>
/// The engine's built-in layers by name, for scripts that set gameObject.layer.
/// </summary>
public enum PhysicsLayers {
	TransparentFX = 1
}
