// Stands in for Unity's rendering types (Renderer, SpriteRenderer, Sprite, Texture, Camera, LineRenderer,
// ParticleSystem, Gizmos, U2D.SpriteAtlas): they keep the state the game sets and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Sprite : Object { }

    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class Camera : Behaviour { }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];
        public int positionCount
        {
            get => positions.Length;
            set => System.Array.Resize(ref positions, value);
        }
        public Vector3 GetPosition(int index) => positions[index];
        public void SetPosition(int index, Vector3 position)
        {
            if (index >= positions.Length) positionCount = index + 1;
            positions[index] = position;
        }
        public void SetPositions(Vector3[] newPositions) { positions = (Vector3[])newPositions.Clone(); }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>Particles emitted so far by Emit (nothing simulates them).</summary>
        public int particleCount { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Emit(int count) { particleCount += count; }
    }

    /// <summary>Records each draw call as text in <see cref="calls"/>, e.g. "DrawWireCube (0.0, 0.0, 0.0) (16.0, 16.0, 0.0)".</summary>
    public static class Gizmos
    {
        public static Color color = Color.white;
        public static List<string> calls = new List<string>();
        public static void DrawWireCube(Vector3 center, Vector3 size) { calls.Add("DrawWireCube " + center + " " + size); }
        public static void DrawCube(Vector3 center, Vector3 size) { calls.Add("DrawCube " + center + " " + size); }
        public static void DrawLine(Vector3 from, Vector3 to) { calls.Add("DrawLine " + from + " " + to); }
        public static void DrawRay(Vector3 from, Vector3 direction) { calls.Add("DrawRay " + from + " " + direction); }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        /// <summary>A blank sprite with the asked name.</summary>
        public Sprite GetSprite(string name) => new Sprite { name = name };
    }
}
