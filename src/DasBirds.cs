/*
 * Gathers every IdleCrow under this object at Awake and tells each to fly when TRANSITION_COMPLETE
 * is sent. endFly destroys all of their game objects. The listener is removed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class DasBirds : MonoBehaviour 
{
    private List<IdleCrow> _dasBirds = new List<IdleCrow>();
	// Use this for initialization
	void Awake () 
    {
        _dasBirds.AddRange(GetComponentsInChildren<IdleCrow>());
        Messenger.AddListener(ListenerNames.TRANSITION_COMPLETE, startFly);
	}
	
    void startFly()
    {
        foreach (IdleCrow c in _dasBirds)
           c.fly();
    }

    public void endFly()
    {
        foreach (IdleCrow b in _dasBirds)
            Destroy(b.gameObject);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener(ListenerNames.TRANSITION_COMPLETE, startFly);
    }
}
