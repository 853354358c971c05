/*
 * After KeyGetCinematic's own teardown, plays keyCloudDescendAnim on keyCloudAnimationSource at
 * 0.3 speed if a source is assigned. At that speed the clip lasts about 3.3 times its length.
 */
using UnityEngine;

public class FinalGetKeyCinematic : KeyGetCinematic 
{
    public Animation keyCloudAnimationSource;
    public AnimationClip keyCloudDescendAnim;
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        if(keyCloudAnimationSource != null)
        {
            keyCloudAnimationSource.clip = keyCloudDescendAnim;
            keyCloudAnimationSource[keyCloudAnimationSource.clip.name].speed = .3f;
            keyCloudAnimationSource.Play();
        }
        
        
    }
}
