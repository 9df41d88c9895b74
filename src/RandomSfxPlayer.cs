/*
 * Plays random clips from a list at random intervals, timed in unscaled time so slow motion does
 * not stretch the gaps.
 */
using UnityEngine;

public class RandomSfxPlayer : MonoBehaviour 
{
    public AudioClip[] sfx;
    public float minTimeBetween;
    public float maxTimeBetween;

    protected AudioSource audioSource;
    protected float timeout;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        timeout = Random.Range(minTimeBetween, maxTimeBetween);
    }

    void Update()
    {
        timeout -= Time.unscaledDeltaTime;

        if (timeout <= 0)
        {
            AudioClip clip = sfx[Random.Range(0, sfx.Length)]; 
            audioSource.PlayOneShot(clip);
            // The next wait starts after the chosen clip finishes, plus a random gap between the
            // two limits.
            timeout = clip.length + Random.Range(minTimeBetween, maxTimeBetween);
        }
    }
}
