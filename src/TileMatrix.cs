/*
 * Stores a rectangular tile grid as one flat row-major array, with cell (x, y) at index x + y *
 * width, in a char form and an int form that share the same operations. Reads are range checked
 * and return a sentinel outside the grid, but writes are not. AddChunk pastes a smaller matrix
 * into a region, and the Inverted variants anchor chunks and positions to the bottom row. Tile
 * positions come out scaled by 16 per tile.
 */
using UnityEngine;
/// <summary>
/// This intended for CHAR-BASED tile systems ONLY!
/// including: Background, Danger, and Destructible ground tiles.
/// </summary>
public class CharTileMatrix
{
    public char[] matrix;
    public int width;
    public int height;
    public CharTileMatrix(int _width, int _height)
    {
        width = _width;
        height = _height;
        matrix = new char[width * height];
    }

    /// <summary>
    /// Keeps copyBase itself rather than copying it, so later writes through either reference are
    /// seen by both; its length should be width * height.
    /// </summary>
    public CharTileMatrix(int _width, int _height, char[] copyBase)
    {
        width = _width;
        height = _height;
        matrix = copyBase;
    }

    /// <summary>
    /// Returns a new matrix with every cell set to '\0'.
    /// </summary>
    public static CharTileMatrix Zero(int width, int height)
    {
        CharTileMatrix m = new CharTileMatrix(width, height);
        int l = m.matrix.Length;
        for (int i = 0; i < l; i++)
        {
            m.SetTile('\0', i);
        }
        return m;
    }

    /// <summary>
    /// Fills cells from the string in row-major order, so with cWidth 3 the fourth character lands
    /// at (0, 1); a shorter string leaves the remaining cells as '\0'.
    /// </summary>
    public static CharTileMatrix ConvertStringToMatrix(int cWidth, int cHeight, string baseString)
    {
        CharTileMatrix m = new CharTileMatrix(cWidth, cHeight);
        if(cWidth * cHeight < baseString.Length)
        {
            Debug.Log("bro too big");
        }
        for (int i = 0; i < baseString.Length; i++)
        {
            m.SetTile(baseString[i], i);
        }
        return m;
    }
    /// <summary>
    /// Coordinates outside the grid read as '-' instead of throwing, so callers can probe past the
    /// edges.
    /// </summary>
    public char GetTile(int x, int y)
    {
        if (x < 0 || x >= width || y < 0 || y >= height)
        {
            return '-';
        }
        else
        {
            return matrix[x + y * width];
        }
    }
    public char GetTileAtIndex(int index)
    {
        if (index < 0 || index >= width * height)
        {
            return '-';
        }
        else
        {
            return matrix[index];
        }
    }

    /// <summary>
    /// Unchecked write: an x past the row end with a valid y lands in the next row, and an index
    /// outside the array throws.
    /// </summary>
    public void SetTile(char value, int x, int y)
    {
        matrix[x + y * width] = value;
    }

    /// <summary>
    /// Splitting indexC into x and y and recombining them gives indexC back; with width 5 and index
    /// 12, y is 2, x is 2, and 2 + 2 * 5 = 12.
    /// </summary>
    public void SetTile(char value, int indexC)
    {
        int y = Mathf.FloorToInt(indexC / width);
        int x = indexC - y * width;
        matrix[x + y * width] = value;
    }

    /// <summary>
    /// Divides as float then floors, so negative indices round down; with width 5, index -1 gives y
    /// -1 and x 4.
    /// </summary>
    public void ConvertIndexToPosition(int indexC, out int x, out int y)
    {
        y = Mathf.FloorToInt((float)indexC / width);
        x = indexC - y * width;
    }

    public int ConvertPositionToIndex(int x, int y)
    {
        return x + y * width;
    }

    /// <summary>
    /// Copies tileMat with its top-left cell at (xStart, yStart); a chunk that would pass the right
    /// or bottom edge is skipped entirely with no notice. With width 10, a 4-wide chunk fits at
    /// xStart 6 but not at 7.
    /// </summary>
    public void AddChunk(int xStart, int yStart, CharTileMatrix tileMat)
    {
        if (xStart + tileMat.width > width || yStart + tileMat.height > height)
        {
            return;
        }
        int l = tileMat.width * tileMat.height;
        for (int i = 0; i < l; i++)
        {
            int y = Mathf.FloorToInt(i / tileMat.width);
            int x = i - y * tileMat.width;
            int index = xStart + x + (yStart + y) * width;
            matrix[index] = tileMat.matrix[i];
        }

    }

    /// <summary>
    /// Anchors the chunk to the bottom, so yStart 0 puts its last row on this matrix's last row and
    /// a negative yStart moves it up; with height 10 and a 3-high chunk, yStart 0 fills rows 7–9,
    /// -2 fills rows 5–7, and 1 is rejected.
    /// </summary>
    public void AddChunkInverted(int xStart, int yStart, CharTileMatrix tileMat)
    {
        int yStartInvert = height - tileMat.height + yStart;
        if (xStart + tileMat.width > width || yStartInvert + tileMat.height > height)
        {
            return;
        }
        int l = tileMat.width * tileMat.height;
        for (int i = 0; i < l; i++)
        {
            int y = Mathf.FloorToInt(i / tileMat.width);
            int x = i - y * tileMat.width;
            int index = xStart + x + (yStartInvert + y) * width;
            matrix[index] = tileMat.matrix[i];
        }

    }

    /// <summary>
    /// Takes the integer row and column of indexC and multiplies by 16; with width 4, index 9 gives
    /// (1, 2) * 16 = (16, 32).
    /// </summary>
    public Vector2 GetTilePosition(int indexC)
    {
        Vector2 v = Vector2.zero;
        v.y = Mathf.FloorToInt(indexC / width);
        v.x = indexC - v.y * width;
        return v * 16;
    }

    /// <summary>
    /// Flips the row to height - row, so row 0 maps to height and the last row to 1; with width 4
    /// and height 3, index 9 gives (1, 1) * 16.
    /// </summary>
    public Vector2 GetTileInvertedPosition(int indexC)
    {
        Vector2 v = Vector2.zero;
        v.y = Mathf.FloorToInt(indexC / width);
        v.x = indexC - v.y * width;
        v.y = height - v.y;
        return v * 16;
    }
}
/// <summary>
/// Intended to use to load-up tilemaps easily.
/// </summary>
public class TileMatrix
{
    /// <summary>
    /// Int counterpart of CharTileMatrix, with the same layout and methods but -1 instead of '-'
    /// for out-of-range reads.
    /// </summary>
    public int[] matrix;
    public int width;
    public int height;
    public TileMatrix(int _width, int _height)
    {
        width = _width;
        height = _height;
        matrix = new int[width * height];
    }

    public TileMatrix(int _width, int _height, int[] copyBase)
    {
        width = _width;
        height = _height;
        matrix = copyBase;
    }

    public static TileMatrix Zero(int width, int height)
    {
        TileMatrix m = new TileMatrix(width, height);
        int l = m.matrix.Length;
        for (int i = 0; i < l; i++)
        {
            m.SetTile(0, i);
        }
        return m;
    }

    public int GetTile(int x, int y)
    {
        if (x < 0 || x >= width || y < 0 || y >= height)
        {
            return -1;
        }
        else
        {
            return matrix[x + y * width];
        }
    }
    public int GetTileAtIndex(int index)
    {
        if (index < 0 || index >= width * height)
        {
            return -1;
        }
        else
        {
            return matrix[index];
        }
    }

    public void SetTile(int value, int x, int y)
    {
        matrix[x + y * width] = value;
    }

    public void SetTile(int value, int indexC)
    {
        int y = Mathf.FloorToInt(indexC / width);
        int x = indexC - y * width;
        matrix[x + y * width] = value;
    }

    public void ConvertIndexToPosition(int indexC, out int x, out int y)
    {
        y = Mathf.FloorToInt((float)indexC / width);
        x = indexC - y * width;
    }

    public int ConvertPositionToIndex(int x, int y)
    {
        return x + y * width;
    }

    public void AddChunk(int xStart, int yStart, TileMatrix tileMat)
    {
        if (xStart + tileMat.width > width || yStart + tileMat.height > height)
        {
            return;
        }
        int l = tileMat.width * tileMat.height;
        for (int i = 0; i < l; i++)
        {
            int y = Mathf.FloorToInt(i / tileMat.width);
            int x = i - y * tileMat.width;
            int index = xStart + x + (yStart + y) * width;
            matrix[index] = tileMat.matrix[i];
        }

    }

    /// <summary>
    /// Bottom-anchored paste with the same offset rule as the char version.
    /// </summary>
    public void AddChunkInverted(int xStart, int yStart, TileMatrix tileMat)
    {
        int yStartInvert = height - tileMat.height + yStart;
        if (xStart + tileMat.width > width || yStartInvert + tileMat.height > height)
        {
            return;
        }
        int l = tileMat.width * tileMat.height;
        for (int i = 0; i < l; i++)
        {
            int y = Mathf.FloorToInt(i / tileMat.width);
            int x = i - y * tileMat.width;
            int index = xStart + x + (yStartInvert + y) * width;
            matrix[index] = tileMat.matrix[i];
        }

    }

    public Vector2 GetTilePosition(int indexC)
    {
        Vector2 v = Vector2.zero;
        v.y = Mathf.FloorToInt(indexC / width);
        v.x = indexC - v.y * width;
        return v * 16;
    }

    public Vector2 GetTileInvertedPosition(int indexC)
    {
        Vector2 v = Vector2.zero;
        v.y = Mathf.FloorToInt(indexC / width);
        v.x = indexC - v.y * width;
        v.y = height - v.y;
        return v * 16;
    }
}
