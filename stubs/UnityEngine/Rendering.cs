// Part of the stand-in for the Unity engine: Camera, lights, renderers and materials (state only, nothing is drawn).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Has no members in this stub. Unity's Camera carries projection, culling and rendering
    /// settings.
    /// </summary>
    public sealed class Camera : Behaviour { }

    public static class RectTransformUtility
    {
        // Screen-space overlay canvases: a screen point is a world point.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, null, out var p);
            return rect.rect.Contains(p);
        }
    }

    public enum LightType { Spot, Directional, Point, Area }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1;
        public float range { get; set; } = 10;
        public float spotAngle { get; set; } = 30;
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader, whatever the name. Unity returns null when no shader has
        /// that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public sealed class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; color = source.color; name = source.name; }
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        Material[] own;
        public bool enabled { get; set; } = true;
        public Material[] sharedMaterials { get; set; } = { new Material(Shader.Find("Standard")) };
        // Like Unity, the first use gives this renderer its own copies of the shared materials.
        public Material[] materials { get => own ?? (own = Array.ConvertAll(sharedMaterials, m => new Material(m))); set => own = value; }
        public Material material { get => materials.Length > 0 ? materials[0] : null; set => materials = new[] { value }; }
    }

    public sealed class MeshRenderer : Renderer { }

    public static class RenderSettings
    {
        public static Color ambientSkyColor { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1);
    }
}
