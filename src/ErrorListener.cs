/*
 * Registers a handler for Unity's log messages in Start and removes it when the component is
 * destroyed.
 */
using UnityEngine;

public class ErrorListener : MonoBehaviour 
{
    // Use this for initialization
    void Start () 
    {
        Application.logMessageReceived += OnMessage;
    }
	
	void OnDestroy ()
	{
		Application.logMessageReceived -= OnMessage;
	}

	void OnMessage (string logString, string stackTrace, LogType t) 
	{
      
	}
}
