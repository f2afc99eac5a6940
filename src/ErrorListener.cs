using UnityEngine;

public class ErrorListener : MonoBehaviour 
{
    // Use this for initialization
    void Start () 
    {
        // Subscribes to every log message, but the handler does nothing.
        Application.logMessageReceived += OnMassage;
    }
	
	void OnDestroy ()
	{
		Application.logMessageReceived -= OnMassage;
	}

	void OnMassage (string logString, string stackTrace, LogType t) 
	{
      
	}
}
