/*
 * Shows the name of the scene being entered plus one random tip, then about 1.7 seconds later asks
 * the game mode provider to clear the area, once. Start fills both labels and stamps the start
 * time; Update compares the current time against that stamp each frame until the delay has passed.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class AreaAnnouncerUI : MonoBehaviour
{
    public tk2dTextMesh areaName;
    public tk2dTextMesh messageDisplay;
    
    float timer = 0;
    /// <summary>
    /// Tips are picked uniformly by index, so repeated entries weigh more: of the 49 entries, four
    /// are the same punch-dive line and three the same spikes line, making each of those far
    /// likelier than a single tip.
    /// </summary>
    string[] messages = new string[] {
        "Green items are PASSIVE",
        "Red items are used once",
        "Blue items have unlimited use",
        "Use your items",
        "Collect Green Orbs to get powers",
        "Powers are permanent in current game",
        "Spikes are deadly",
        "The Peak Master is Crazy",
        "Maybe you can stop the Peak Master",
        "Punch the Vending Machine",
        "Jaco used to be good",
        "There's a Pigeon Converter Machine",
        "Capes work after you run out of jumps",
        "Air Boost item only works well in air",
        "Iron Fist is good for tough enemies",
        "Exploit the path with your skill",
        "Yellow items are used instantly",
        "Don't stomp the vending machine",
        "Check Item descriptions in Pause Menu",
        "Check Powers at Pause Menu",
        "Open the pause menue for more info",
        "Bosses have very tight patterns",
        "Birdro wasn't always a bird",
        "I'm I killing pigeons?",
        "Ultra Light City is a peaceful place",
        "Nega Jail holds the strongest criminals",
        "Peak Master is the master mind!",
        "Is Peak Master really the master mind?",
        "Air dash ftw",
        "Getting hurt destroys your item",
        "Some items have a power up version",
        "I wish I had something for these spikes",
        "Doll item nullifies all damage once",
        "Magnet attracts coins and green orbs",
        "Make that Giant Punch count",
        "Why turtles?",
        "The Aviary was a sacred place once",
        "Peak Society have lunch around 11:00 am",
        "Dying isn't the end",
        "Jumping with style",
        "Hold Punch in air to punch dive",
        "Hold Punch in air to punch dive",
        "Hold Punch in air to punch dive",
        "Hold Punch in air to punch dive",
        "Punch in air can restore empty jump charge",
        "Your hp is on the upper right of screen",
        "Walk through the spikes",
        "Walk through the spikes",
        "Walk through the spikes"

    };
    // Start is called before the first frame update
    void Start()
    {
        // Random.Range with int bounds excludes the upper bound, so the index always falls between
        // 0 and Length - 1.
        int randomMessage = UnityEngine.Random.Range(0, messages.Length);
        messageDisplay.text = " " + messages[randomMessage] + " ";
        this.areaName.text = SplitCamelCase(StateDispatcher.gameModeProvider.nextScene);
        timer = Time.time;
    }



    // Update is called once per frame
    void Update()
    {
        if(timer > 0)
        {
            if(Time.time - timer > 1.7f)
            {
                StateDispatcher.gameModeProvider.ClearArea();
                // Setting timer to -1 fails the timer > 0 check from then on, so ClearArea is
                // called only once.
                timer = -1;
            }
        }
    }

    string SplitCamelCase(string source)
    {
        return source;
    }

}
