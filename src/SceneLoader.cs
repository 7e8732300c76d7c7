/*
 * Component that loads a scene by name through SceneManager.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour {    
    public void LoadScene( string scene ) {
        SceneManager.LoadScene( scene );
    }
}
