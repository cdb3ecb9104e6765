// Stands in for the Unity engine: cameras, lights, renderers, materials and textures (nothing is drawn; state is kept).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3
    }

    public sealed class Camera : Behaviour
    {
        // The stand-in's screen, used for viewport and screen conversions.
        internal const float ScreenWidth = 1280f;
        internal const float ScreenHeight = 720f;

        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public float fieldOfView = 60f;
        public float farClipPlane = 1000f;
        public int cullingMask = -1;
        public float depth;
        public RenderTexture targetTexture;

        // The first enabled camera tagged "MainCamera" on an active object.
        public static Camera main
        {
            get
            {
                foreach (GameObject root in Scene.RootsSnapshot())
                {
                    foreach (GameObject go in Scene.Walk(root))
                    {
                        if (go.tag == "MainCamera" && go.activeInHierarchy)
                        {
                            Camera c = (Camera)Components.Find(go, typeof(Camera));
                            if (c != null && c.enabled)
                            {
                                return c;
                            }
                        }
                    }
                }
                return null;
            }
        }

        float Aspect
        {
            get { return ScreenWidth / ScreenHeight; }
        }

        // Half extents of the (perspective) view at distance z from the camera.
        Vector2 HalfExtents(float z)
        {
            float h = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f) * z;
            return new Vector2(h * Aspect, h);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtents(position.z);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtents(local.z);
            float x = half.x == 0f ? 0.5f : local.x / (2f * half.x) + 0.5f;
            float y = half.y == 0f ? 0.5f : local.y / (2f * half.y) + 0.5f;
            return new Vector3(x, y, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 through = ViewportToWorldPoint(new Vector3(position.x / ScreenWidth, position.y / ScreenHeight, 1f));
            return new Ray(transform.position, through - transform.position);
        }
    }

    public enum LightType
    {
        Directional = 1,
        Point = 2
    }

    public sealed class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public float intensity = 1f;
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        Material material_;
        Material[] materials_;

        public bool enabled { get; set; }

        public Renderer()
        {
            enabled = true;
        }

        public Material material
        {
            get
            {
                if (material_ == null)
                {
                    material_ = new Material();
                    material_.name = name + " (Instance)";
                }
                return material_;
            }
            set { material_ = value; }
        }

        public Material[] materials
        {
            get
            {
                if (materials_ == null)
                {
                    materials_ = new[] { material };
                }
                return materials_;
            }
            set { materials_ = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        Transform[] bones_ = new Transform[0];

        public Transform[] bones
        {
            get { return bones_; }
            set { bones_ = value ?? new Transform[0]; }
        }
    }

    public sealed class LineRenderer : Renderer
    {
        readonly List<Vector3> positions_ = new List<Vector3>();

        public void SetPosition(int index, Vector3 position)
        {
            while (positions_.Count <= index)
            {
                positions_.Add(Vector3.zero);
            }
            positions_[index] = position;
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Shader shader;
    }

    // Shaders are the renderer's; Find hands back a named handle.
    public sealed class Shader : Object
    {
        public static Shader Find(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }

    public class Texture : Object
    {
        internal int Width_;
        internal int Height_;

        public virtual int width
        {
            get { return Width_; }
            set { Width_ = value; }
        }

        public virtual int height
        {
            get { return Height_; }
            set { Height_ = value; }
        }

        public FilterMode filterMode { get; set; }
    }

    public enum FilterMode
    {
        Bilinear = 1
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            Width_ = width;
            Height_ = height;
        }

        internal Texture2D() : this(2, 2)
        {
        }

        // Reads the size from a PNG or JPEG header; other data gives Unity's 8x8 "broken image" size.
        internal static Texture2D FromImageBytes(byte[] data, string name)
        {
            Texture2D tex = new Texture2D(8, 8);
            tex.name = name ?? "";
            if (data == null)
            {
                return tex;
            }
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
            {
                tex.Width_ = BigEndian(data, 16);
                tex.Height_ = BigEndian(data, 20);
            }
            else if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    byte marker = data[i + 1];
                    int len = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3)
                    {
                        tex.Height_ = (data[i + 5] << 8) | data[i + 6];
                        tex.Width_ = (data[i + 7] << 8) | data[i + 8];
                        break;
                    }
                    i += 2 + len;
                }
            }
            return tex;
        }

        static int BigEndian(byte[] b, int i)
        {
            return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
        }
    }

    public enum RenderTextureFormat
    {
        Default = 7
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            Width_ = width;
            Height_ = height;
        }

        public int antiAliasing { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public bool generateMips { get; set; }
        public int anisoLevel { get; set; }
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public sealed class Mesh : Object
    {
    }

    public static class LayerMask
    {
        static readonly List<string> Names_ = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
        };

        // Unity's built-in layers keep their numbers; a project layer gets the next free number (from 8) when first named.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            int i = Names_.IndexOf(layerName);
            if (i < 0)
            {
                if (Names_.Count >= 32)
                {
                    return -1;
                }
                Names_.Add(layerName);
                i = Names_.Count - 1;
            }
            return i;
        }
    }
}
