/*
 * On the first TRANSITION_IN message, waits one second, enables every renderer on this object and
 * its children, then destroys this component, whose OnDestroy drops the listener.
 */
using UnityEngine;
using System.Collections;

public class ClippingMushroom : MonoBehaviour 
{
    
    void Awake()
    {
        Messenger.AddListener(ListenerNames.TRANSITION_IN, appear);
    }
    
    void appear()
    {
        StartCoroutine(delayAppear());
    }
    
    IEnumerator delayAppear()
    {
        yield return new WaitForSeconds(1);
        
        foreach(Renderer r in GetComponentsInChildren<Renderer>())
            r.enabled = true;
            
        Destroy(this);
    }
    
    void OnDestroy()
    {
        Messenger.RemoveListener(ListenerNames.TRANSITION_IN, appear);
    }
}
