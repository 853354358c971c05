// Replacement of the iTween tween library, written from its callers in src/: the iTween component (move, rotate, look, scale and colour tweens, per-frame update steps, stopping, points on a path). No part of the game.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// One component per running tween, on the tweened object. It advances in Update by Time.deltaTime
// (scaled time), sets the exact target at the end, sends oncomplete, then removes itself. A new
// tween of the same kind (move, rotation, scale, colour) on the same object replaces the running one.
// Hashtable keys read: position, path, rotation, color, time (float or int), easetype, name,
// oncomplete, oncompletetarget (default: the tweened object). Without easetype: easeInOutQuad.
public class iTween : MonoBehaviour {
	public enum EaseType { linear, easeInOutQuad }

	enum Kind { Move, Rotate, Scale, Color }

	static List<iTween> running = new List<iTween>();

	// The running tweens; entries whose object went without OnDestroy (Engine.Reset) are dropped first.
	public static List<iTween> tweens {
		get {
			running.RemoveAll(t => t == null);
			return running;
		}
	}

	Kind kind;
	string tweenName;
	float duration;
	float elapsed;
	EaseType ease;
	Vector3 from, to;	// position, euler angles or scale
	Vector3[] path;
	bool look;
	Vector3 lookPoint;
	Quaternion fromRotation;
	Color fromColor, toColor;
	Light tweenLight;
	Renderer tweenRenderer;
	string oncomplete;
	GameObject oncompleteTarget;
	bool done;

	public static void MoveTo(GameObject target, Vector3 position, float time) {
		MoveTo(target, Args(time, "position", position));
	}

	public static void MoveTo(GameObject target, Hashtable args) {
		Vector3 start = target.transform.position;
		iTween t = Launch(target, Kind.Move, args);
		if (args.Contains("path")) {
			// Followed from where the object is: if that is not the first point, it goes there first.
			List<Vector3> points = new List<Vector3>((Vector3[])args["path"]);
			if (points.Count == 0 || points[0] != start) {
				points.Insert(0, start);
			}
			t.path = points.ToArray();
		} else {
			t.from = start;
			t.to = (Vector3)args["position"];
		}
	}

	public static void MoveFrom(GameObject target, Vector3 position, float time) {
		iTween t = Launch(target, Kind.Move, Args(time));
		t.to = target.transform.position;
		t.from = position;
		target.transform.position = position;
	}

	public static void RotateTo(GameObject target, Vector3 rotation, float time) {
		RotateTo(target, Args(time, "rotation", rotation));
	}

	public static void RotateTo(GameObject target, Hashtable args) {
		Vector3 start = target.transform.eulerAngles;
		iTween t = Launch(target, Kind.Rotate, args);
		t.from = start;
		t.to = (Vector3)args["rotation"];
	}

	// Turns to face the point, aiming from wherever the object is on each frame (it may be moving).
	public static void LookTo(GameObject target, Vector3 point, float time) {
		Quaternion start = target.transform.rotation;
		iTween t = Launch(target, Kind.Rotate, Args(time));
		t.look = true;
		t.lookPoint = point;
		t.fromRotation = start;
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time) {
		Vector3 start = target.transform.localScale;
		iTween t = Launch(target, Kind.Scale, Args(time));
		t.from = start;
		t.to = scale;
	}

	public static void ScaleFrom(GameObject target, Vector3 scale, float time) {
		Vector3 present = target.transform.localScale;
		iTween t = Launch(target, Kind.Scale, Args(time));
		t.from = scale;
		t.to = present;
		target.transform.localScale = scale;
	}

	public static void ColorTo(GameObject target, Color color, float time) {
		ColorTo(target, Args(time, "color", color));
	}

	// A Light's colour if the object has a Light, else its renderer's material colour.
	public static void ColorTo(GameObject target, Hashtable args) {
		Light light = target.GetComponent<Light>();
		Renderer renderer = light == null ? target.GetComponent<Renderer>() : null;
		iTween t = Launch(target, Kind.Color, args);
		t.tweenLight = light;
		t.tweenRenderer = renderer;
		t.fromColor = light != null ? light.color : renderer.material.color;
		t.toColor = (Color)args["color"];
	}

	// One smoothing step toward the target, for callers calling every frame: the fraction
	// Time.deltaTime / time of the way (all of it when time <= deltaTime).
	public static void MoveUpdate(GameObject target, Vector3 position, float time) {
		Transform tr = target.transform;
		tr.position = Vector3.Lerp(tr.position, position, Step(time));
	}

	public static void RotateUpdate(GameObject target, Vector3 rotation, float time) {
		Transform tr = target.transform;
		tr.eulerAngles = LerpAngles(tr.eulerAngles, rotation, Step(time));
	}

	public static void LookUpdate(GameObject target, Vector3 point, float time) {
		Transform tr = target.transform;
		Vector3 dir = point - tr.position;
		if (dir.sqrMagnitude > 0f) {
			tr.rotation = Quaternion.Slerp(tr.rotation, Quaternion.LookRotation(dir), Step(time));
		}
	}

	public static void Stop() {
		StopWhere(t => true);
	}

	public static void StopByName(string name) {
		StopWhere(t => t.tweenName == name);
	}

	// Ends the tweens of that name on that object only.
	public static void StopByName(GameObject target, string name) {
		StopWhere(t => t.tweenName == name && t.gameObject == target);
	}

	static void StopWhere(Predicate<iTween> match) {
		foreach (iTween t in tweens.ToArray()) {
			if (match(t)) {
				t.End();
			}
		}
	}

	// The point that far (0..1) along the path, by length along its straight segments.
	public static Vector3 PointOnPath(Vector3[] path, float percent) {
		float total = 0f;
		for (int i = 1; i < path.Length; i++) {
			total += Vector3.Distance(path[i - 1], path[i]);
		}
		if (percent >= 1f) {
			return path[path.Length - 1];
		}
		if (percent <= 0f || total <= 0f) {
			return path[0];
		}
		float left = percent * total;
		for (int i = 1; i < path.Length; i++) {
			float length = Vector3.Distance(path[i - 1], path[i]);
			if (left <= length && length > 0f) {
				return Vector3.Lerp(path[i - 1], path[i], left / length);
			}
			left -= length;
		}
		return path[path.Length - 1];
	}

	static Hashtable Args(float time, string key = null, object value = null) {
		Hashtable args = new Hashtable();
		args["time"] = time;
		if (key != null) {
			args[key] = value;
		}
		return args;
	}

	static iTween Launch(GameObject target, Kind kind, Hashtable args) {
		StopWhere(old => old.kind == kind && !old.done && old.gameObject == target);
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.duration = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
		t.ease = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.easeInOutQuad;
		t.tweenName = args["name"] as string;
		t.oncomplete = args["oncomplete"] as string;
		t.oncompleteTarget = args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : target;
		running.Add(t);
		return t;
	}

	static float Step(float time) {
		return time > 0f ? Mathf.Clamp01(Time.deltaTime / time) : 1f;
	}

	static Vector3 LerpAngles(Vector3 a, Vector3 b, float p) {
		return new Vector3(Mathf.LerpAngle(a.x, b.x, p), Mathf.LerpAngle(a.y, b.y, p), Mathf.LerpAngle(a.z, b.z, p));
	}

	void Update() {
		if (done) {
			return;
		}
		elapsed += Time.deltaTime;
		if (elapsed >= duration - 1e-5f) {
			Finish();
		} else {
			Apply(Eased(elapsed / duration));
		}
	}

	float Eased(float p) {
		if (ease == EaseType.easeInOutQuad) {
			return p < 0.5f ? 2f * p * p : 1f - 2f * (1f - p) * (1f - p);
		}
		return p;
	}

	// Sets the value p (0..1, eased) of the way; p == 1 sets the target exactly.
	void Apply(float p) {
		Transform tr = transform;
		bool end = p >= 1f;
		switch (kind) {
		case Kind.Move:
			if (path != null) {
				tr.position = PointOnPath(path, p);
			} else {
				tr.position = end ? to : Vector3.Lerp(from, to, p);
			}
			break;
		case Kind.Rotate:
			if (look) {
				Vector3 dir = lookPoint - tr.position;
				if (dir.sqrMagnitude > 0f) {
					tr.rotation = end ? Quaternion.LookRotation(dir) : Quaternion.Slerp(fromRotation, Quaternion.LookRotation(dir), p);
				}
			} else {
				tr.eulerAngles = end ? to : LerpAngles(from, to, p);
			}
			break;
		case Kind.Scale:
			tr.localScale = end ? to : Vector3.Lerp(from, to, p);
			break;
		case Kind.Color:
			Color c = end ? toColor : new Color(Mathf.Lerp(fromColor.r, toColor.r, p), Mathf.Lerp(fromColor.g, toColor.g, p),
				Mathf.Lerp(fromColor.b, toColor.b, p), Mathf.Lerp(fromColor.a, toColor.a, p));
			if (tweenLight != null) {
				tweenLight.color = c;
			} else if (tweenRenderer != null) {
				tweenRenderer.material.color = c;
			}
			break;
		}
	}

	// Final value, then oncomplete, then the component goes.
	void Finish() {
		done = true;
		Apply(1f);
		try {
			if (oncomplete != null && oncompleteTarget != null) {
				oncompleteTarget.SendMessage(oncomplete);
			}
		} finally {
			End();
		}
	}

	// Stopped where it is: no final value, no oncomplete.
	void End() {
		done = true;
		running.Remove(this);
		Destroy(this);
	}

	void OnDestroy() {
		running.Remove(this);
	}
}
