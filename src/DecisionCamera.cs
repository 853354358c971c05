/*
 * Opens the assigned FinalNpc whenever openFinalNpc is invoked.
 */
using UnityEngine;

public class DecisionCamera : MonoBehaviour 
{
    public FinalNpc finalNPC;
	
	void openFinalNpc()
    {
        finalNPC.open();
    }
}
