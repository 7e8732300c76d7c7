/*
 * Holds one upgradeable player stat: a value, a ceiling derived from baseMaxValue, growth and
 * currentUpgrade, and a callback fired on each write. SetValue writes the value, optionally
 * clamped to that ceiling, and GetValue or the int-truncating comparison helpers read it back.
 */
using System;
using UnityEngine;

public class PlayerUpgradeContainer 
{
    public string name;
    public string description;
    public string key;
    private float value;
    public int growth; // 0 linear 1 exponential.
    public float baseMaxValue;
    public float upgradeLimit;
    public float currentUpgrade;
    public string displayBoxName;

    public Action<string> onSetPlayerStat;

    public PlayerUpgradeContainer(string _name, string _desc , float _startValue, string _displayBoxName)
    {
        displayBoxName = _displayBoxName;
        name = _name;
        description = _desc;
        value = _startValue;
        baseMaxValue = value;
    }

    public PlayerUpgradeContainer(string _name, string _desc , string _key, float _startValue, string _displayBoxName)
    {
        displayBoxName = _displayBoxName;
        name = _name;
        description = _desc;
        value = _startValue;
        baseMaxValue = value;
        key = _key;
    }
    
    /// <summary>
    /// growth 1 adds currentUpgrade to baseMaxValue and any other growth multiplies them, so base 3
    /// with upgrade 2 gives 5 or 6. While currentUpgrade is 0, a non-1 growth yields 0.
    /// </summary>
    public float maxValue
    {
        get
        {
            if (growth == 1)
            {
                return baseMaxValue + currentUpgrade;
            }
            else
            {
                return baseMaxValue  * currentUpgrade;
            }
        }
    }
    /// <summary>
    /// With clampMax the value is held in 0..maxValue. onSetPlayerStat receives name, not key, and
    /// fires even when the value is unchanged.
    /// </summary>
    public void SetValue(float newValue, bool clampMax = false)
    {
        if (clampMax)
        {
            value = Mathf.Clamp(newValue,0f,maxValue);
        }
        else
        {
            value = newValue;
        }

        if(onSetPlayerStat != null)
        {
            onSetPlayerStat(name);
        }
    }
    public float GetValue()
    {
        return value;
    } 
 
    public bool isHigherThan(float other)
    {
        return value > other;
    }
    /// <summary>
    /// Compares the value truncated toward zero, so 2.9 equals 2.
    /// </summary>
    public bool isEqualTo(int other)
    {
        return (int)(value) == other;
    }
    /// <summary>
    /// True for any value from 1 up to just under 2, because the fraction is dropped.
    /// </summary>
    public bool has()
    {
        return (int)(value)== 1;
    }
}
