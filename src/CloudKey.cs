/*
 * Makes the collider a trigger and, on every physics step the player stays inside, switches the
 * current World_10 to FoundFinalKey.
 */
using UnityEngine;

public class CloudKey : MonoBehaviour 
{
    private World_10 _farm;
	
	void Start()
    {
        _farm = GameManager.currentWorld as World_10;
        collider.isTrigger = true;
	}

    void OnTriggerStay(Collider other)
    {
        if (other.tag == "Player")
            _farm.SwitchState(World_10.FoundFinalKey);
    }


}
