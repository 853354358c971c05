// Plain stand-in for the Unity engine (UnityEngine): Renderer, MeshRenderer, Material, Shader, Texture, Texture2D, Light, Camera (nothing is drawn). No part of the game.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        Shader(string name) { this.name = name; }

        // One Shader per name, so two finds of a name compare equal.
        public static Shader Find(string name)
        {
            if (!found.TryGetValue(name, out Shader s)) found[name] = s = new Shader(name);
            return s;
        }
    }

    // A blank placeholder.
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
        }
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
        }

        // A copy of source, with its name.
        public Material(Material source)
        {
            CopyPropertiesFromMaterial(source);
            shader = source.shader;
            name = source.name;
        }

        // Everything but the shader.
        public void CopyPropertiesFromMaterial(Material mat)
        {
            color = mat.color;
            mainTexture = mat.mainTexture;
            mainTextureOffset = mat.mainTextureOffset;
            mainTextureScale = mat.mainTextureScale;
        }
    }

    // What a renderer holds are its own materials: the first read of material/materials copies
    // any it was not given through those setters (those of a clone, say), and makes a default
    // material when it has none, as the engine does.
    public class Renderer : Component
    {
        Material[] mMaterials = new Material[0];
        bool mOwn;

        public bool enabled { get; set; } = true;

        public Material material {
            get {
                Own();
                if (mMaterials.Length == 0) mMaterials = new[] { new Material(Shader.Find("Diffuse")) { name = "Default-Diffuse (Instance)" } };
                return mMaterials[0];
            }
            set {
                Own();
                if (mMaterials.Length == 0) mMaterials = new Material[1];
                mMaterials[0] = value;
            }
        }

        public Material[] materials {
            get {
                Own();
                return (Material[])mMaterials.Clone();
            }
            set {
                mMaterials = value != null ? (Material[])value.Clone() : new Material[0];
                mOwn = true;
            }
        }

        void Own()
        {
            if (mOwn) return;
            mOwn = true;
            for (int i = 0; i < mMaterials.Length; i++)
                if (mMaterials[i] != null) mMaterials[i] = new Material(mMaterials[i]) { name = mMaterials[i].name + " (Instance)" };
        }

        internal override void EngineCopyFrom(Component source, System.Func<Object, Object> remap)
        {
            var r = (Renderer)source;
            enabled = r.enabled;
            mMaterials = (Material[])r.mMaterials.Clone();
            mOwn = false;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float range { get; set; } = 10f;
        public float intensity { get; set; } = 1f;

        internal override void EngineCopyFrom(Component source, System.Func<Object, Object> remap)
        {
            var l = (Light)source;
            color = l.color;
            range = l.range;
            intensity = l.intensity;
        }
    }

    // A pinhole camera over Screen.width x Screen.height.
    public class Camera : Behaviour
    {
        static readonly List<Camera> all = new List<Camera>();
        float mAspect = -1f;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;

        // Screen width / height unless set.
        public float aspect {
            get { return mAspect > 0f ? mAspect : Screen.width / (float)Screen.height; }
            set { mAspect = value; }
        }

        // The first enabled Camera on an active GameObject tagged "MainCamera".
        public static Camera main {
            get {
                all.RemoveAll(c => c == null);
                foreach (Camera c in all)
                    if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        public static Camera mainCamera => main;

        // position: pixels (x, y) and a distance z in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * position.z;
            float x = (position.x / Screen.width * 2f - 1f) * h * aspect;
            float y = (position.y / Screen.height * 2f - 1f) * h;
            return transform.position + transform.rotation * new Vector3(x, y, position.z);
        }

        // From the near plane through the pixel.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 p = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(p, p - transform.position);
        }

        internal override void EngineAwake()
        {
            if (!all.Contains(this)) all.Add(this);
        }

        internal override void EngineCopyFrom(Component source, System.Func<Object, Object> remap)
        {
            var c = (Camera)source;
            fieldOfView = c.fieldOfView;
            nearClipPlane = c.nearClipPlane;
            mAspect = c.mAspect;
        }
    }
}
