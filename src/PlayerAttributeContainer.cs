using System;
using UnityEngine;

/// <summary>
/// One attribute with a level table. maxValue is the table entry for the current level, and
/// runtimeValue is the live value, clamped to 0..maxValue when clampMax is set.
/// </summary>
public class PlayerAttributeContainer
{
    private float _runtimeValue;
    public float customMax;

    public float[] progression;
    public int currentProgression;
    public string name;
    public string description;

    public Action<string> onSetPlayerStat;
    public bool clampMax;
    public bool maximizeValue;

    public PlayerAttributeContainer(string _name,string _description, float[] _progression)
    {
        currentProgression = 0;
        name = _name;
        description = _description;
        progression = _progression;
        runtimeValue = 0;
        customMax = 0f;
    }

    public float maxValue
    {
        // Levels past the end reuse the last entry. A negative level, for example after LevelDown
        // from 0, throws IndexOutOfRangeException.
        get
        {
            if(currentProgression >= progression.Length)
            {
                return progression[progression.Length - 1];
            }
            return progression[currentProgression];

        }
    }

    public float runtimeValue
    {
        get
        {
            return _runtimeValue;
        }

        set
        {
            if(!clampMax)
            {
                _runtimeValue = value;
            }
            else{
                _runtimeValue = Mathf.Clamp(value, 0f, maxValue);
            }

            // The callback fires on every set, even when the value did not change.
            if (onSetPlayerStat != null)
            {

                onSetPlayerStat(name);
            }
        }
    }


    /// <summary>
    /// With maximizeValue set, the live value jumps to the new level's max and fires the callback.
    /// Otherwise it keeps its old value.
    /// </summary>
    public void LevelUp()
    {
        currentProgression++;
        if(maximizeValue)
        {
            runtimeValue = maxValue;
        }
    }

    public void LevelDown()
    {
        currentProgression--;
    }

    public void Reset()
    {
        currentProgression = 0;
        runtimeValue = 0;
    }

    /// <summary>
    /// Exact float equality, so 2.9999 counts as below a max of 3.
    /// </summary>
    public bool AtMax()
    {
        return runtimeValue == maxValue;
    }

    public void MaxOut()
    {
        runtimeValue = maxValue;
    }

}
