/*
 * Plays random clips from soundtrack, picking a new one every 3 seconds once the current one
 * stops. begin must run first, since it fetches the AudioSource.
 */
using UnityEngine;

public class musicPlayer : MonoBehaviour
{
    public AudioClip[] soundtrack;
    AudioSource audio;

    public void begin()
    {
        audio = GetComponent<AudioSource>();
        if (audio.playOnAwake == false)
        {
            // Random.Range with ints excludes the upper bound, so any index from 0 to Length-1 can
            // come up; soundtrack needs at least one clip.
            audio.clip = soundtrack[Random.Range(0, soundtrack.Length)];
            audio.mute = false;
        }
        InvokeRepeating("slowUpdate", 3, 3);
    }

    void slowUpdate()
    {
        if (audio.isPlaying == false && audio.mute == false)
        {
            audio.clip = soundtrack[Random.Range(0, soundtrack.Length)];
            audio.Play();
        }
    }

    public void stop()
    {
        if (audio)
        {
            audio.Stop();
            // Muting keeps slowUpdate from starting another clip.
            audio.mute = true;
        }
    }

    public bool ifPlaying()
    {
        if (audio)
        {
            return audio.isPlaying;
        }
        return false;
    }
}
