using UnityEngine;

/// <summary>
/// The farm level's world. DestroyCrowScene grows its beanstalk once the crows are gone.
/// </summary>
public class World_01 : WorldManager {

    public FarmBeanstalk beanstalk;
}
