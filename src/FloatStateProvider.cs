/*
 * Stores named float values in a dictionary. SetFloat inserts a new key or overwrites an existing
 * one. GetFloat returns whether the key exists and writes the stored value to its out parameter,
 * or 0 when the key is absent.
 */
using System.Collections.Generic;
using UnityEngine;

public class FloatStateProvider     {
    private Dictionary<string,float> _floatDictionary;

    public FloatStateProvider() {
        _floatDictionary = new Dictionary<string, float>();
    }

    public void SetFloat( string key, float value ) {
        if( _floatDictionary.ContainsKey( key ) ) {
            _floatDictionary[ key ] = value;
        }
        else {
            _floatDictionary.Add( key, value );
        }
    }

    public bool GetFloat( string key, out float saveTo ) {
        return _floatDictionary.TryGetValue( key, out saveTo );
    }

    public bool ContainsKey( string key ) {
        return _floatDictionary.ContainsKey( key );
    }
}
