/*
 * Each frame after all updates, particles with energy above burstEnergy are removed from the
 * emitter, and each one spawns a copy of explosionObject at its position when one is set.
 */
using UnityEngine;

public class FindCollideParticles : MonoBehaviour 
{
	public Transform explosionObject;
	private float burstEnergy = 5.0f;

	void LateUpdate()
	{
		Particle[] particles = particleEmitter.particles;
		// Sized for the case where every particle is kept; count tracks how many slots are filled.
		int[] indexesToKeep = new int[particles.Length];
		int count = 0;
				
		for (int i = 0; i < particleEmitter.particleCount; i++)
		{
			if (particles[i].energy > burstEnergy)
			{
				particles[i].color = Color.yellow;
				
				if (explosionObject)
				{
					Instantiate(explosionObject, particles[i].position, Quaternion.identity);
				}
			}
			else
			{
				indexesToKeep[count++] = i;
			}
		}

		Particle[] keptParticles = new Particle[count];
		
		for (int i = 0; i < count; i++)
		{
			keptParticles[i] = particles[indexesToKeep[i]];
		}
		
		particleEmitter.particles = keptParticles;
	}
}
