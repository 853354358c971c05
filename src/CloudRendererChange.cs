/*
 * Hides this object's renderers on Start by giving each a transparent shader and a fully clear
 * colour. On TRANSITION_COMPLETE it fades them to opaque white over about a second, then switches
 * them to the "Diffuse" shader. Child renderers whose name contains "pull", in any letter case,
 * keep the transparent shader.
 */
using UnityEngine;
using System.Collections;

public class CloudRendererChange : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
    {
        Messenger.AddListener(ListenerNames.TRANSITION_COMPLETE, startFadeIn);
        
        if(GetComponent<Renderer>())
        {
            renderer.material.shader = Shader.Find("Transparent/Diffuse");
            // Vector4.zero converts to a Color of (0,0,0,0), so the renderer starts fully
            // transparent.
            renderer.material.color = Vector4.zero;
        }
        
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
        {
            r.material.shader = Shader.Find("Transparent/Diffuse");
            r.material.color = Vector4.zero;
        }
        
        
	}

    void rendererChange()
    {
        if(GetComponent<Renderer>())
            renderer.material.shader = Shader.Find("Diffuse");
            
        // GetComponentsInChildren also returns the object's own renderer. The root was already
        // switched above, so it ends up Diffuse whatever its name.
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
        {
           if(!r.name.ToLower().Contains("pull"))
               r.material.shader = Shader.Find("Diffuse");
        }
    }

    

    void startFadeIn()
    {
        StartCoroutine(fadeInRenderers(0f));
        
    }

    IEnumerator fadeInRenderers(float alpha)
    {
        if (GetComponent<Renderer>())
            renderer.material.color = new Color(1, 1, 1, alpha);
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
        {
            r.material.color = new Color(1, 1, 1, alpha);
        }
        
        yield return new WaitForSeconds(Time.deltaTime);

        // The clamp lands alpha exactly on 1, so the last step draws full opacity before the
        // shader switch.
        if (alpha < 1f)
        {
            StartCoroutine(fadeInRenderers(Mathf.Clamp(alpha + Time.deltaTime, 0f, 1f)));
        }
        else
            rendererChange();
    }
    
    void OnDestroy()
    {
        Messenger.RemoveListener(ListenerNames.TRANSITION_COMPLETE, startFadeIn);
    }
}
