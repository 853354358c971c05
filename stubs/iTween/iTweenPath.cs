// Replacement of the iTween tween library, written from its callers in src/: iTweenPath, a named list of points (world positions) that GetPath hands out. No part of the game.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour {
	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	static Dictionary<string, iTweenPath> paths = new Dictionary<string, iTweenPath>();
	string registeredName;

	// Registered when enabled (a host fills pathName and nodes first), until it is destroyed.
	void OnEnable() {
		Unregister();
		registeredName = pathName;
		paths[registeredName] = this;
	}

	void OnDestroy() {
		Unregister();
	}

	void Unregister() {
		iTweenPath p;
		if (registeredName != null && paths.TryGetValue(registeredName, out p) && (object)p == this) {
			paths.Remove(registeredName);
		}
		registeredName = null;
	}

	// The points of the path with that name, or null if none is registered (or it has gone).
	public static Vector3[] GetPath(string name) {
		iTweenPath p;
		if (name != null && paths.TryGetValue(name, out p) && p != null) {
			return p.nodes.ToArray();
		}
		return null;
	}
}
