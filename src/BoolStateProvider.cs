using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keyed bool store; setting an existing key overwrites it and never throws for a duplicate.
/// </summary>
public class BoolStateProvider  {

    // STORE VARIABLES
    private Dictionary< string,bool > _boolDictionary;

    //saveTo - reference variable
    //out variable works similar to ref except in doesnt have to be initialized before hand and function has to set value
    //out variables are used for best practice since methods should 'set' variables out.
    public BoolStateProvider() {
        _boolDictionary = new Dictionary< string, bool >();
    }

    public void SetBool( string key, bool value ) {
        if( _boolDictionary.ContainsKey( key ) ) {
            _boolDictionary[ key ] = value;
        }
        else {
            _boolDictionary.Add( key, value );
        }
    }

    /// <summary>
    /// Returns false and sets saveTo to false when the key is missing.
    /// </summary>
    public bool GetBool( string key, out bool saveTo ) {
        return _boolDictionary.TryGetValue( key, out saveTo );
    }

    public bool ContainsKey( string key ) {
        return _boolDictionary.ContainsKey( key );
    }
}
