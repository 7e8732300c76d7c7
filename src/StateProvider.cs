/*
 * Key-value store for float, string and bool state with one dictionary per type, so the same key
 * can hold a value of each type independently. Setters insert or overwrite, and getters follow the
 * TryGetValue pattern of returning success and writing the value to an out parameter.
 */
using System.Collections.Generic;
using UnityEngine;

public class StateProvider 
{
    private Dictionary<string,float> _floatDictionary;
    private Dictionary<string,string> _stringDictionary;
    private Dictionary<string,bool> _boolDictionary;

    public StateProvider()
    {
        _floatDictionary = new Dictionary<string, float>();
        _stringDictionary = new Dictionary<string, string>();
        _boolDictionary = new Dictionary<string, bool>();
    }

    /// <summary>
    /// Inserts a new key or overwrites an existing one; a null key makes the dictionary throw
    /// ArgumentNullException.
    /// </summary>
    public void SetFloat(string key, float value)
    {
        if(_floatDictionary.ContainsKey(key))
        {
            _floatDictionary[key] = value;
        }
        else
        {
            _floatDictionary.Add(key,value);
        }
    }

    /// <summary>
    /// Returns false and sets saveTo to 0 when the key is missing; the string and bool getters give
    /// null and false the same way.
    /// </summary>
    public bool GetFloat(string key, out float saveTo)
    {
        return _floatDictionary.TryGetValue(key, out saveTo);
    }

    public void SetString(string key, string value)
    {
        if(_stringDictionary.ContainsKey(key))
        {
            _stringDictionary[key] = value;
        }
        else
        {
            _stringDictionary.Add(key,value);
        }
    }

    public bool GetString(string key, out string saveTo)
    {
        return _stringDictionary.TryGetValue(key, out saveTo);
    }

    public void SetBool(string key, bool value)
    {
        if(_boolDictionary.ContainsKey(key))
        {
            _boolDictionary[key] = value;
        }
        else
        {
            _boolDictionary.Add(key,value);
        }
    }

    public bool GetBool(string key, out bool saveTo)
    {
        return _boolDictionary.TryGetValue(key, out saveTo);
    }
}
