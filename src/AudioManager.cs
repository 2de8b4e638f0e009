/*
 * Singleton that holds the background music and button click audio sources and plays them
 * according to on/off flags stored in Database as the string "1". Start writes a default for the
 * sound flag, reads both flags and applies the music state. ButtonTapSound rereads the sound flag
 * on every call, so a change saved elsewhere takes effect on the next tap.
 */
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(AudioSource))]
public class AudioManager : SingletonClass<AudioManager>
{
    public AudioSource bgAudio;   // for main BGm
    public AudioSource bttnAudioSource;   // for Button click
    string soundStatus;
    string musicStatus;

    public void Start()
    {
        // Sound is on by default
        if (!Database.Instance.HasKey(Database.Key.SOUND))
        {
            Database.Instance.PutString(Database.Key.SOUND, "1");
        }

        soundStatus = Database.Instance.GetString(Database.Key.SOUND);
        // No default is written for music, so any stored value other than "1" leaves the
        // background music paused.
        musicStatus = Database.Instance.GetString(Database.Key.MUSIC);

        LoadMusicState();
    }

    // Plays or pauses the background music depending on the saved music state
    private void LoadMusicState()
    {
        if (musicStatus == "1")
        {
            PlayBGSound();
        }
        else
        {
            PauseBGSound();
        }
    }

    public void PlayBGSound()
    {
        bgAudio.Play();
    }

    public void PauseBGSound()
    {
        bgAudio.Pause();
    }

    public void ButtonTapSound()
    {
        soundStatus = Database.Instance.GetString(Database.Key.SOUND);
        if (soundStatus == "1")
        {
            bttnAudioSource.Play();
        }
    }
}
