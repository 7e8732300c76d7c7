// Stand-in for 2D Toolkit's sprites, text meshes, camera, attach points and UI items: they keep the state the code sets and draw nothing.
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField] protected Color _color = Color.white;
    [SerializeField] protected Vector3 _scale = Vector3.one;
    /// <summary>Name of the sprite last set with SetSprite.</summary>
    public string spriteName;

    public Color color { get { return _color; } set { _color = value; } }
    public Vector3 scale { get { return _scale; } set { _scale = value; } }

    /// <summary>As in tk2d: mirrors the sprite by the sign of scale.x.</summary>
    public bool FlipX
    {
        get { return _scale.x < 0; }
        set { _scale.x = Mathf.Abs(_scale.x) * (value ? -1 : 1); }
    }

    public bool SetSprite(string spriteName)
    {
        this.spriteName = spriteName;
        return !string.IsNullOrEmpty(spriteName);
    }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dTextMesh : MonoBehaviour
{
    [SerializeField] string _text = "";
    [SerializeField] Color _color = Color.white;

    public string text { get { return _text; } set { _text = value ?? ""; } }
    public Color color { get { return _color; } set { _color = value; } }
}

public class tk2dCamera : MonoBehaviour { }

public class tk2dSpriteAttachPoint : MonoBehaviour { }

public class tk2dUIItem : MonoBehaviour { }

public class tk2dUIBaseItemControl : MonoBehaviour { }

public class tk2dUIHoverItem : tk2dUIBaseItemControl
{
    /// <summary>Whether the pointer is over the item; nothing tracks a pointer here, so it is only what is set.</summary>
    public bool IsOver { get; set; }
}
