/*
 * Plays the game's sounds by enum value across scenes. Most play once through the shared source,
 * while motor and marchatras each loop on a source of their own until StopMotor or StopMarcha.
 */
using UnityEngine;

public class SoundsManager : MonoBehaviour
{
    public static SoundsManager Instance;

    public enum sounds
    {
        arranque,
        motor,
        bocina,
        marchatras,
        boost,
        pisadas,
        gritos
    }

    // One clip for each of the sounds, in their order
    public AudioClip[] clips;
    public AudioClip alarm;
    public AudioSource source;
    public AudioSource motorSource;
    public AudioSource marchaSource;

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void PlaySound(sounds sound, float volume = 1)
    {
        if (sound != sounds.motor && sound != sounds.marchatras)
        {
            source.PlayOneShot(clips[(int) sound], volume);
            return;
        }

        // Asking for a loop sound again swaps its clip and volume and restarts it, so loops never
        // stack on one source.
        var loopSource = sound == sounds.motor ? motorSource : marchaSource;
        loopSource.clip = clips[(int) sound];
        loopSource.volume = volume;
        loopSource.loop = true;
        loopSource.Play();
    }

    public void PlayAlarm()
    {
        source.PlayOneShot(alarm, 1);
    }

    public void StopMotor()
    {
        motorSource.Stop();
    }

    public void StopMarcha()
    {
        marchaSource.Stop();
    }
}
