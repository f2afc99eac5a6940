/*
 * Switches between screens by name, enabling the match and disabling all others.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameScreens : MonoBehaviourSingleton<GameScreens>
{
    [SerializeField] private List<GameScreen> m_screens = new List<GameScreen>();

    public string CurrentScreen = "main";
    
    private void Awake()
    {
        // Found screens are appended to the serialized list; this non-generic call skips inactive
        // children.
        foreach (GameScreen s in GetComponentsInChildren(typeof(GameScreen)))
        {
             m_screens.Add(s);
        }
    }

    public void SetScreen(string name)
    {
        CurrentScreen = name;
        foreach (GameScreen screen in m_screens)
        {
            // Matching ignores case, so "Events" selects an object named "events". A screen listed
            // twice is toggled once, since each call checks ScreenEnabled first.
            if (screen.gameObject.name.ToLower() == name.ToLower())
            {
                if (!screen.ScreenEnabled)
                {
                    screen.Enable();
                }
            }
            else
            {
                if (screen.ScreenEnabled)
                {
                    screen.Disable();
                }
            }
        }
    }
}
