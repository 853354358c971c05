using UnityEngine;

public class CollectionSound : MonoBehaviour
{

    private AudioClip[] collectionSound;

    void Start()
    {
       //get the collection sound
        collectionSound = GameManager.audioAssets.collectionDing;

        //give the audiosource the randomly chosen collection sound
        audio.clip = collectionSound[Random.Range(0, collectionSound.Length)];
        audio.Play();
        
    }
    void Update()
    {
        // Removes the whole object once the clip has finished, so every instance plays one sound
        // and then cleans up.
        if (!audio.isPlaying)
            Destroy(gameObject);   //destroy the audio after it plays
    }
}
