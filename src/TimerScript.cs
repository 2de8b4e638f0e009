using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TimerScript : MonoBehaviour
{
    public Text stMM;                   //Text to show MM:SS 
    public Text stSS;
    public int iStopTime;
    int iSS = 0;                         //Counter to SS
    int iMM = 0;

    float fStartTime;

    void OnEnable()
    {
        // Counters are reset so each enable starts the countdown from iStopTime.
        iSS = 0;
        iMM = 0;
        StopCoroutine("StartTimer");
        StartCoroutine(StartTimer(iStopTime));
        fStartTime = Time.time;
    }

    /// <summary>
    /// The first decrement happens before anything is shown, so a stop time of 12 first displays
    /// "00 : 11", then counts once per second down to "00 : 00".
    /// </summary>
    IEnumerator StartTimer(int _iss)
    {
        iSS = _iss;

        //Loop to contdown the seconds
        while (true)
        {

            //If it reach at 0 (00) it will stop
            iSS--;
            if (iSS == 0)
            {
                stSS.text = "00 : 0" + iSS;
                break;
            }
            //If it is less than 10(1 digit) then display it with 0 at first cell 
            else
            {
                if (iSS < 10)
                {
                    stSS.text = "00 : 0" + iSS;
                }
                else
                {
                    stSS.text = "00 : " + iSS.ToString();
                }
            }
            yield return new WaitForSeconds(1);
        }

    }
}
