/*
 * Handles one menu panel: each frame it reads the root's shared key actions, moves currentOption
 * with wraparound, recolors the selected option red and moves the root's selector, and on Accept
 * hands the option's stateChanger string to the root.
 */
using System.Collections.Generic;
using UnityEngine;


public class TitleScreenMenu : MonoBehaviour
{
    public List<TitleScreenMenuItem> menuOptions;
    public TitleScreenRoot titleScreenRoot;

    public int currentOption;

    // Start is called before the first frame update
    void Start()
    {
        currentOption = 0;
    }

    public void GainFocus()
    {
    }

    // Update is called once per frame
    void Update()
    {
        bool change = false;
        bool up = titleScreenRoot.titleScreenKeyActions.Move.Up.WasPressed;
        bool down = titleScreenRoot.titleScreenKeyActions.Move.Down.WasPressed;
        bool accept = titleScreenRoot.titleScreenKeyActions.Accept.WasPressed;
        if (down || up) { change = true; }
        // Up wins if both directions fire in one frame; change only triggers the selector update.
        if (up)
        {
            currentOption -= 1;
        }
        else if (down)
        {
            currentOption += 1;
        }

        if (change)
        {
            // Repeat wraps the index into range: with three options, -1 becomes 2 and 3 becomes 0.
            currentOption = (int)Mathf.Repeat(currentOption, menuOptions.Count);
            UpdateSelector(menuOptions[currentOption].transform.position);
        }
        
        if (accept)
        {
            Debug.Log("Accept was pressed");
            OnSelected();
        }
    }

    public void UpdateSelector(Vector3 pos)
    {
        // All labels are reset to white first, so only the current option stays red.
        ClearColor();
        titleScreenRoot.UpdateSelector(pos);
        menuOptions[currentOption].textMesh.color = Color.red;
    }

    public void HighlightCurrent()
    {
        menuOptions[currentOption].textMesh.color = Color.red;
    }

    public void ClearColor()
    {
        for (int z = 0; z < menuOptions.Count; z++)
        {
            menuOptions[z].textMesh.color = Color.white;
        }
    }

    public void OnSelected()
    {
        titleScreenRoot.ChangeState(menuOptions[currentOption].stateChanger);
    }
}
