/*
 * Countdown shown as MM : SS. StartTimer sets the duration, resets the colour and the warning
 * flag, plays the timer clip and enables ticking. Update then subtracts frame time, refreshes the
 * label, switches to the warning colour once at six seconds or less, and stops at zero. StopTimer
 * halts ticking without resetting the remaining time.
 */
using UnityEngine;
using UnityEngine.UI;

public class Timer1 : MonoBehaviour
{

    public Text timerText;
    public GameObject blankPanel;

    private bool playAnimOnce = false;
    private bool canStart = false;

    public Color cDefaultCol;
    public Color cWarningColor;

    public AudioSource timerAudioSource;

    public float timeLeft = 60f;

    private void OnEnable()
    {
        Debug.Log(cDefaultCol);
    }

    // Update is called once per frame
    void Update()
    {

        if (canStart)
        {
            if (timeLeft > 0)
            {
                timeLeft -= Time.deltaTime;
                // Minutes and seconds come from the truncated whole seconds; e.g. 125.7 gives 02 :
                // 05.
                string minutes = ((int)timeLeft / 60).ToString("00");
                string second = ((int)timeLeft % 60).ToString("00");
                timerText.text = minutes + " : " + second;

                if (timeLeft <= 6)
                {

                    if (playAnimOnce == false)
                    {
                        timerText.color = cWarningColor;
                        // The warning clip plays only when the warning colour is exactly red; the
                        // colour change itself happens for any colour.
                        if (cWarningColor == Color.red)
                        {
                            timerAudioSource.clip = GameManager.Instance.warningClip;
                            PlayTimerAudio();
                        }

                        playAnimOnce = true;

                    }
                }

                // The last frame can push timeLeft below zero; the label then shows the truncated
                // value, e.g. -0.3 gives 00 : 00.
                if (timeLeft <= 0)
                {
                    Debug.Log("GameOver");
                    canStart = false;

                    // Stop any remaining timer sound once time is up.
                    if (timerAudioSource.isPlaying)
                        timerAudioSource.Stop();
                }
            }
        }

    }



    public void StartTimer(float totalTime)
    {
        Debug.Log("play audio" + GameManager.Instance.timerClip.name);
        timerAudioSource.clip = GameManager.Instance.timerClip;
        PlayTimerAudio();
        timeLeft = totalTime;
        canStart = true;
        playAnimOnce = false;
        timerText.color = cDefaultCol;
    }

    public void StopTimer()
    {
        canStart = false;
    }

    void PlayTimerAudio()
    {
        if (Database.Instance.GetString(Database.Key.SOUND) == "1")
        {
            timerAudioSource.Play();
        }
    }
}
