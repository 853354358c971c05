using UnityEngine;

public class FinalGetKeyCinematic : KeyGetCinematic 
{
    public Animation keyCloudAnimationSource;
    public AnimationClip keyCloudDescendAnim;
    
    /// <summary>
    /// When the key cinematic is destroyed, the key cloud starts its descent animation.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        if(keyCloudAnimationSource != null)
        {
            // The speed is set on the state of the current default clip before the clip is
            // swapped, so it may not apply to keyCloudDescendAnim.
            keyCloudAnimationSource[keyCloudAnimationSource.clip.name].speed = .3f;
            keyCloudAnimationSource.clip = keyCloudDescendAnim;
            keyCloudAnimationSource.Play();
        }
        
        
    }
}
