using UnityEngine;

/// <summary>
/// Ensures a HighScoreManager exists in the scene, creating an empty object to host one when none
/// is found.
/// </summary>
public class HighScoreManagerLoader : MonoBehaviour {
    // Use this for initialization
    void Start () {
        HighScoreManager manager = FindObjectOfType<HighScoreManager>();
        
        if( manager == null ) {
            GameObject newManager = new GameObject( "High Score Manager" );
            newManager.AddComponent< HighScoreManager >();
        }
    }
    
    // Update is called once per frame
    void Update () {
    
    }
}
