/*
 * On "SunDown", asks the shared ambience fader for newDayNightAmbienceClip; on "SunUp", asks it
 * for oldDayNightAmbienceClip. Both listeners are added in Awake and removed in OnDestroy.
 */
using UnityEngine;

public class DayNightAmbienceSwitch : MonoBehaviour
{
    public AudioClip newDayNightAmbienceClip;
    public AudioClip oldDayNightAmbienceClip;

    void Awake()
    {
        Messenger.AddListener("SunDown", changeTrack);
        Messenger.AddListener("SunUp", changeTrackBack);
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
        Messenger.RemoveListener("SunDown", changeTrack);
        Messenger.RemoveListener("SunUp", changeTrackBack);
    }

}
