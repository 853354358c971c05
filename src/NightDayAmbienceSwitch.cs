/*
 * On "SunUp", asks the shared ambience fader for newDayNightAmbienceClip; on "SunDown", asks it
 * for oldDayNightAmbienceClip. Both listeners are added in Awake and removed in OnDestroy.
 */
using UnityEngine;

public class NightDayAmbienceSwitch : MonoBehaviour
{
    public AudioClip newDayNightAmbienceClip;
    public AudioClip oldDayNightAmbienceClip;

    void Awake()
    {
        Messenger.AddListener("SunUp", changeTrack);
        Messenger.AddListener("SunDown", changeTrackBack);
    }

    void changeTrack()
    {
        GameManager.commonAssets.ambienceFader.changeAmbience(newDayNightAmbienceClip);
    }

    void changeTrackBack()
    {
        GameManager.commonAssets.ambienceFader.changeAmbience(oldDayNightAmbienceClip);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("SunUp", changeTrack);
        Messenger.RemoveListener("SunDown", changeTrackBack);
    }

}
