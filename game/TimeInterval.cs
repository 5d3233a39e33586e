/*
 * Base component for once-a-day resets, with virtual hooks for subclasses. Load runs when the app
 * is paused. If Check allows, it resets at once; otherwise it compares now with the DateTime in
 * the PlayerPrefs key "lastTotalDayVisit". After at least one full day it sets the static flag,
 * resets and stores the new time. PlusOneView counts views and hands the count to Save.
 */
using UnityEngine;
using System;

public class TimeInterval : MonoBehaviour
{

    /// <summary>
    /// Static, so it is shared by every instance and subclass, and it is never set back to false
    /// here.
    /// </summary>
    static bool isReset = false;
    int current;

    protected virtual int GetCurrent
    {
        get { return 1; }
    }

    protected static bool Reset
    {
        get { return isReset; }
    }



    protected virtual bool Check ()
    {
        return true;
    }

    protected virtual void Load ()
    {
        
        
        // With the default Check returning true, Load only calls ResetParam.
        if (Check ()) {
            ResetParam ();
        } else {
            
            current = GetCurrent;
            DateTime now = DateTime.Now;
            long temp = GetTime ();
            // The stored string is DateTime.ToBinary output. If it was stored 23 hours ago,
            // TotalDays is about 0.96 and nothing resets; if it was stored 30 hours ago, the day
            // check passes.
            DateTime oldDate = DateTime.FromBinary(temp);
            TimeSpan result = now - oldDate;
            
            Debug.LogError ("result.TotalDays = " + result.TotalDays);
            
            
            if (result.TotalDays >= 1f) {
                
                isReset = true;
                ResetParam ();
                ResetTime ();
                

            } else {
                Debug.LogError ("day did not pass");
            }
        }
 
    }

    private long GetTime ()
    {
        // On first use the key is created with the current time, so the first comparison gives
        // about zero days.
        if (!PlayerPrefs.HasKey ("lastTotalDayVisit")) {

            ResetTime ();
        }

        return Int64.Parse (PlayerPrefs.GetString ("lastTotalDayVisit"));
    }

    void ResetTime ()
    {
        PlayerPrefs.SetString ("lastTotalDayVisit", DateTime.Now.ToBinary ().ToString ());

    }

    protected virtual void ResetParam ()
    {

    }



    protected virtual void Save (int curr)
    {
        
    }

    public virtual bool IsReady ()
    {
        return true;
    }

    [ContextMenu("Clear")]
    public virtual void Clear ()
    {
        ResetParam ();
        ResetTime ();
    }



    void OnApplicationPause (bool pauseStatus)
    {
        if (pauseStatus == true) {
            Load ();
        }

    }
    #region public

    public virtual void PlusOneView ()
    {
        current++;

        Save (current);

    }
    #endregion
}
