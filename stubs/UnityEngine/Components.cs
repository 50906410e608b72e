// Stand-ins for the engine's rendering, animation, audio, camera and asset types. There is no renderer or audio
// device: each component keeps its state (sprite, colour, text, triggers, clips played) for the game and the host to read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { public Sprite() { } public Sprite(string name) { this.name = name; } }
    public class Material : Object { }

    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { m_Text = text; }
        [SerializeField] private string m_Text = "";
        public string text => m_Text;
        public override string ToString() => m_Text;
    }

    public class Renderer : Behaviour
    {
        public Material material;
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
        public Vector2 size = Vector2.one;
    }

    public class TrailRenderer : Renderer
    {
        public Color startColor = Color.white, endColor = Color.white;
        public void Clear() { }
    }


    public class ParticleSystem : Component
    {
        public float duration = 1;
        public bool loop;
        [NonSerialized] bool m_Playing, m_Paused;
        [NonSerialized] float m_StartedAt;
        public bool isPlaying => m_Playing && !m_Paused && (loop || Time.time - m_StartedAt < duration);
        public void Play() { m_Playing = true; m_Paused = false; m_StartedAt = Time.time; }
        public void Stop() { m_Playing = false; m_Paused = false; }
        public void Pause() { m_Paused = true; }
        public void Clear() { }
    }

    public class RuntimeAnimatorController : Object { }
    public class AnimatorOverrideController : RuntimeAnimatorController { }

    /// <summary>Records the triggers set and keeps the parameters; no animation is played.</summary>
    public class Animator : Behaviour
    {
        [NonSerialized] public readonly List<string> Triggers = new List<string>();
        [NonSerialized] public readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();
        public void SetTrigger(string name) { Triggers.Add(name); Parameters[name] = true; }
        public void SetFloat(string name, float v) { Parameters[name] = v; }
        public void SetBool(string name, bool v) { Parameters[name] = v; }
        public float GetFloat(string name) => Parameters.TryGetValue(name, out object v) && v is float f ? f : 0;
    }

    public class AudioClip : Object
    {
        public float length = 1;
        public AudioClip() { }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    /// <summary>No sound device: records what was played, scheduled, paused and stopped.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop, mute;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        [NonSerialized] public readonly List<AudioClip> PlayedOneShots = new List<AudioClip>();
        [NonSerialized] public readonly List<(AudioClip clip, double at)> Scheduled = new List<(AudioClip, double)>();
        [NonSerialized] public int PlayCount;
        [NonSerialized] bool m_Playing, m_Paused;
        [NonSerialized] double m_StartedAt;
        public bool isPlaying => !m_Paused && (m_Playing && (loop || clip == null || AudioSettings.dspTime - m_StartedAt < clip.length / Math.Max(0.01f, Math.Abs(pitch))));
        public void Play() { m_Playing = true; m_Paused = false; m_StartedAt = AudioSettings.dspTime; PlayCount++; }
        public void PlayOneShot(AudioClip c) { PlayedOneShots.Add(c); }
        public void PlayOneShot(AudioClip c, float volumeScale) { PlayedOneShots.Add(c); }
        public void PlayScheduled(double at) { Scheduled.Add((clip, at)); m_Playing = true; m_Paused = false; m_StartedAt = at; }
        public void Stop() { m_Playing = false; m_Paused = false; }
        public void Pause() { m_Paused = true; }
        public bool IsPaused => m_Paused;
    }


    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public static Camera main => Host.Objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Piecewise-linear between its keys (no tangents), clamped at the ends; with no keys, the identity on [0,1].</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve() { keys = new Keyframe[0]; }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys.OrderBy(k => k.time).ToArray(); }
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        public float Evaluate(float t)
        {
            if (keys == null || keys.Length == 0) return Mathf.Clamp01(t);
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time) return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, t));
            return keys[keys.Length - 1].value;
        }
    }

    /// <summary>JSON into public fields, lists and arrays of structs, enums as numbers: handed on to System.Text.Json.</summary>
    public static class JsonUtility
    {
        static readonly System.Text.Json.JsonSerializerOptions s_Options = new System.Text.Json.JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = false };
        public static T FromJson<T>(string json) => System.Text.Json.JsonSerializer.Deserialize<T>(json, s_Options);
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    /// <summary>Stores its exposed floats.</summary>
    public class AudioMixer : Object
    {
        [NonSerialized] public readonly Dictionary<string, float> Floats = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { Floats[name] = value; return true; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour { public Color color = Color.white; }
    public class Text : Graphic { public string text = ""; }
    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }
}

namespace UnityEngine.Tilemaps
{
    public class TileBase : ScriptableObject { }
    public class Tile : TileBase { }

    /// <summary>A grid of cells holding tiles.</summary>
    public class Tilemap : Behaviour
    {
        [NonSerialized] readonly Dictionary<Vector3Int, TileBase> m_Cells = new Dictionary<Vector3Int, TileBase>();
        public Vector3 cellSize = Vector3.one;
        public int CellCount => m_Cells.Count;
        public IEnumerable<Vector3Int> UsedCells => m_Cells.Keys;
        public void SetTile(Vector3Int p, TileBase t) { if (t == null) m_Cells.Remove(p); else m_Cells[p] = t; }
        public TileBase GetTile(Vector3Int p) => m_Cells.TryGetValue(p, out TileBase t) ? t : null;
        public bool HasTile(Vector3Int p) => m_Cells.ContainsKey(p);
        public void ClearAllTiles() { m_Cells.Clear(); }
        public void SwapTile(TileBase from, TileBase to) { foreach (var k in m_Cells.Where(c => c.Value == from).Select(c => c.Key).ToList()) SetTile(k, to); }
        public Vector3Int WorldToCell(Vector3 p) => new Vector3Int(Mathf.FloorToInt((p.x - transform.position.x) / cellSize.x), Mathf.FloorToInt((p.y - transform.position.y) / cellSize.y), 0);
        public Vector3 CellToWorld(Vector3Int c) => transform.position + new Vector3(c.x * cellSize.x, c.y * cellSize.y, 0);
        public Vector3 GetCellCenterWorld(Vector3Int c) => CellToWorld(c) + cellSize / 2;
        public BoundsInt cellBounds
        {
            get
            {
                if (m_Cells.Count == 0) return new BoundsInt();
                int x0 = m_Cells.Keys.Min(k => k.x), y0 = m_Cells.Keys.Min(k => k.y), x1 = m_Cells.Keys.Max(k => k.x), y1 = m_Cells.Keys.Max(k => k.y);
                return new BoundsInt(new Vector3Int(x0, y0, 0), new Vector3Int(x1 - x0 + 1, y1 - y0 + 1, 1));
            }
        }
        /// <summary>Fills the 4-connected cells that hold the start cell's tile (or none), within the bounds of the cells in use.</summary>
        public void FloodFill(Vector3Int start, TileBase tile)
        {
            BoundsInt b = cellBounds;
            TileBase target = GetTile(start);
            if (target == tile) return;
            bool Inside(Vector3Int p) => m_Cells.Count == 0 ? p == start : p.x >= b.xMin && p.x < b.xMax && p.y >= b.yMin && p.y < b.yMax;
            if (!Inside(start)) return;
            var todo = new Stack<Vector3Int>();
            todo.Push(start);
            while (todo.Count > 0)
            {
                Vector3Int p = todo.Pop();
                if (!Inside(p) || GetTile(p) != target) continue;
                SetTile(p, tile);
                todo.Push(p + Vector3Int.right); todo.Push(p + Vector3Int.left); todo.Push(p + Vector3Int.up); todo.Push(p + Vector3Int.down);
            }
        }
    }
}

namespace UnityEngine
{
    public struct BoundsInt
    {
        public Vector3Int position, size;
        public BoundsInt(Vector3Int position, Vector3Int size) { this.position = position; this.size = size; }
        public int xMin => position.x; public int yMin => position.y;
        public int xMax => position.x + size.x; public int yMax => position.y + size.y;
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
namespace UnityEngine.UIElements { internal class UIElementsNamespace { } }
namespace UnityEngine.Rendering { internal class RenderingNamespace { } }
