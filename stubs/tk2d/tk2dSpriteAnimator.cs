// Stand-in for 2D Toolkit's sprite animation: clips read from the clip-table text files under Resources/Animations, played frame by frame with events.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Imitates 2D Toolkit's sprite animation: ParseTable reads clips from a text table loaded through
/// Resources and cached per table name, and Update advances the playing clip by elapsed time times
/// fps, entering each frame passed and firing frame events and the completion callback.
/// </summary>
public class tk2dSpriteAnimationFrame
{
    public bool triggerEvent;
    public string eventInfo = "";
}

public class tk2dSpriteAnimationClip
{
    /// <summary>
    /// Real tk2d also has wrap modes such as PingPong and LoopSection; here only these two exist,
    /// and ParseTable reads any word but once as Loop.
    /// </summary>
    public enum WrapMode { Loop, Once }

    public string name;
    public float fps = 30f;
    public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
    public WrapMode wrapMode;

    public tk2dSpriteAnimationFrame GetFrame(int frame) => frames[frame];

    /// <summary>Reads a clip table: one clip a line, `Name fps frameCount loop|once [frame=eventInfo ...]`.</summary>
    public static Dictionary<string, tk2dSpriteAnimationClip> ParseTable(string text)
    {
        var clips = new Dictionary<string, tk2dSpriteAnimationClip>();
        foreach (string raw in text.Split('\n'))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            string[] p = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            var clip = new tk2dSpriteAnimationClip
            {
                name = p[0],
                fps = float.Parse(p[1], CultureInfo.InvariantCulture),
                frames = new tk2dSpriteAnimationFrame[int.Parse(p[2])],
                wrapMode = p[3] == "once" ? WrapMode.Once : WrapMode.Loop,
            };
            for (int i = 0; i < clip.frames.Length; i++) clip.frames[i] = new tk2dSpriteAnimationFrame();
            for (int i = 4; i < p.Length; i++)
            {
                int eq = p[i].IndexOf('=');
                var frame = clip.frames[int.Parse(p[i].Substring(0, eq))];
                frame.triggerEvent = true;
                frame.eventInfo = p[i].Substring(eq + 1);
            }
            clips[clip.name] = clip;
        }
        return clips;
    }
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    static readonly Dictionary<string, Dictionary<string, tk2dSpriteAnimationClip>> tables = new Dictionary<string, Dictionary<string, tk2dSpriteAnimationClip>>();
    static readonly HashSet<string> reported = new HashSet<string>();

    static tk2dSpriteAnimator()
    {
        Engine.Resetting += () => { tables.Clear(); reported.Clear(); };
    }

    /// <summary>Name of the clip table: Resources/Animations/&lt;clipTable&gt;.txt.</summary>
    public string clipTable;

    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

    tk2dBaseSprite sprite;
    float clipTime;
    int step;   // frames entered since the clip started

    public tk2dSpriteAnimationClip CurrentClip { get; private set; }
    public int CurrentFrame { get; private set; }
    public bool Playing { get; private set; }
    public bool IsPlaying(string name) => Playing && CurrentClip != null && CurrentClip.name == name;

    /// <summary>The sprite on this GameObject or its children.</summary>
    public tk2dBaseSprite Sprite
    {
        get
        {
            if (sprite == null) sprite = GetComponent<tk2dBaseSprite>();
            if (sprite == null) sprite = GetComponentInChildren<tk2dBaseSprite>();
            return sprite;
        }
    }

    public tk2dSpriteAnimationClip GetClipByName(string name)
    {
        string table = clipTable ?? "";
        if (!tables.TryGetValue(table, out var clips))
        {
            TextAsset asset = Resources.Load<TextAsset>("Animations/" + table);
            tables[table] = clips = asset != null ? tk2dSpriteAnimationClip.ParseTable(asset.text) : new Dictionary<string, tk2dSpriteAnimationClip>();
        }
        return name != null && clips.TryGetValue(name, out var clip) ? clip : null;
    }

    /// <summary>Plays the named clip from frame 0, unless it is the clip already playing.</summary>
    public void Play(string name)
    {
        tk2dSpriteAnimationClip clip = GetClipByName(name);
        if (clip == null)
        {
            if (reported.Add(clipTable + "/" + name)) Debug.Log("tk2dSpriteAnimator: no clip '" + name + "' in clip table '" + clipTable + "'");
            return;
        }
        if (Playing && clip == CurrentClip) return;
        CurrentClip = clip;
        CurrentFrame = step = 0;
        clipTime = 0f;
        Playing = clip.frames.Length > 0;
        if (Playing) EnterFrame(0);
    }

    public void Stop() { Playing = false; }

    void Update()
    {
        if (!Playing) return;
        tk2dSpriteAnimationClip clip = CurrentClip;
        clipTime += Time.deltaTime * clip.fps;
        int n = clip.frames.Length;
        int target = (int)clipTime;
        // Enter every frame passed since the last update; stop early if a handler changed the clip.
        while (step < target && Playing && clip == CurrentClip)
        {
            step++;
            if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && step >= n)
            {
                Playing = false;
                AnimationCompleted?.Invoke(this, clip);
                return;
            }
            CurrentFrame = step % n;
            EnterFrame(CurrentFrame);
        }
    }

    /// <summary>
    /// Unlike tk2d, which shows the frame's sprite on entering it, entering a frame here only fires
    /// its event; the Sprite is never changed.
    /// </summary>
    void EnterFrame(int index)
    {
        tk2dSpriteAnimationFrame frame = CurrentClip.frames[index];
        if (frame.triggerEvent) AnimationEventTriggered?.Invoke(this, CurrentClip, index);
    }
}
