// Stand-in for 2D Toolkit's tile map: tile ids per layer on a grid of 16-unit tiles starting at the transform's position.
using System.Collections.Generic;
using UnityEngine;

public class tk2dTileMap : MonoBehaviour
{
    const float TileSize = 16f;

    public int width = 256;
    public int height = 64;

    readonly List<int[]> layers = new List<int[]>();
    Collider2D _tileCollider;

    public bool Built { get; private set; }

    /// <summary>The collider that Physics2D reports for a tile hit: a plain Collider2D on this GameObject, made on first use.</summary>
    public Collider2D tileCollider
    {
        get
        {
            if (_tileCollider == null) _tileCollider = gameObject.AddComponent<Collider2D>();
            return _tileCollider;
        }
    }

    public void Build() { Built = true; }

    bool Inside(int x, int y) => x >= 0 && y >= 0 && x < width && y < height;

    int[] Layer(int layer, bool create)
    {
        if (layer < 0) return null;
        while (create && layers.Count <= layer) layers.Add(null);
        if (layer >= layers.Count) return null;
        if (layers[layer] == null || layers[layer].Length != width * height)
        {
            if (!create) return null;
            layers[layer] = new int[width * height];
            System.Array.Fill(layers[layer], -1);
        }
        return layers[layer];
    }

    public int GetTile(int x, int y, int layer)
    {
        int[] tiles = Inside(x, y) ? Layer(layer, false) : null;
        return tiles == null ? -1 : tiles[y * width + x];
    }

    public void SetTile(int x, int y, int layer, int tile)
    {
        if (Inside(x, y) && layer >= 0) Layer(layer, true)[y * width + x] = tile;
    }

    public Vector3 GetTilePosition(int x, int y) => transform.position + new Vector3(TileSize * x, TileSize * y, 0f);

    public bool GetTileAtPosition(Vector3 position, out int x, out int y)
    {
        Vector3 origin = transform.position;
        x = Mathf.FloorToInt((position.x - origin.x) / TileSize);
        y = Mathf.FloorToInt((position.y - origin.y) / TileSize);
        return Inside(x, y);
    }

    public int GetTileIdAtPosition(Vector3 position, int layer) =>
        GetTileAtPosition(position, out int x, out int y) ? GetTile(x, y, layer) : -1;

    /// <summary>Whether a solid tile (id &gt; -1 in layer 0) covers that world position.</summary>
    public bool IsSolidAt(Vector3 worldPos) => GetTileIdAtPosition(worldPos, 0) > -1;
}
