/*
 * Plays sound effects through two pools of AudioSources, one at normal pitch and one whose pitch
 * is set on each call, and plays nothing while Storage.sound is 0. The Sounds enum indexes into
 * the sounds array, so the two must be in the same order.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{
    public AudioSource[] players;
    public AudioSource[] pitchPlayers;
    [SerializeField] public AudioClip[] sounds;

    public void Play(Sounds sound, float vol = 1)
    {
        Play(sounds[(int)sound], vol);
    }

    public void Play(AudioClip sound, float vol = 1)
    {
        if (Storage.sound == 0) 
        {
            return;
        }

        // Uses the first idle source; if every source is busy it falls back to the first one, and
        // PlayOneShot plays over whatever that source is already playing.
        AudioSource p = players[0];
        for (int i = 0; i < players.Length; i++)
        {
            if (!players[i].isPlaying)
            {
                p = players[i];
                break;
            }
        }

        p.PlayOneShot(sound, vol);
    }

    public void PlayPitch(Sounds sound, float pitch, float vol = 1)
    {
        PlayPitch(sounds[(int)sound], pitch, vol);
    }

    public void PlayPitch(AudioClip sound, float pitch, float vol = 1)
    {
        if (Storage.sound == 0) 
        {
            return;
        }

        AudioSource p = pitchPlayers[0];
        for (int i = 0; i < pitchPlayers.Length; i++)
        {
            if (!pitchPlayers[i].isPlaying)
            {
                p = pitchPlayers[i];
                break;
            }
        }

        // Pitch is a property of the source, so pitched sounds use their own pool and leave the
        // normal players at their usual pitch.
        p.pitch = pitch;
        p.PlayOneShot(sound, vol);
    }

    public enum Sounds
    {
        BUTTON,
        BALL_HIT,
        FIRE_THROW,
        THROW,
        SWISH,
        NET,
        SCORE,
        FAIL,
        FAIL_GAMEOVER,
        STARTUP,
        PERFECT,
        CLOCK,
        FIRE2,
        COMPLETE,
        FIREWORK
    }
}
