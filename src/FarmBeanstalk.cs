using UnityEngine;

/// <summary>
/// The farm's beanstalk. Besides sunrise and watering, it grows when DestroyCrowScene calls Grow at
/// the end of its cinematic.
/// </summary>
public class FarmBeanstalk : Beanstalk
{
	public void Grow()
	{
		// Beanstalk keeps grow to itself; the message reaches it as the animation events do.
		SendMessage( "grow" );
	}
}
