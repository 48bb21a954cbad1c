/*
 * Counts down to a destination DateTime measured against QServerTime.GetUTC. It exposes the
 * remaining time as whole days plus hour, minute and second parts, and formats the two largest
 * non-zero parts as text. DateTime.MinValue means no destination; while unset, the parts read as
 * zero and the text is empty. A completion callback registered with SetCallbackOnCompletion is
 * fired by Update the first time the destination is in the past, then dropped, so Update must be
 * called repeatedly by the owner.
 */
using UnityEngine;
using System;

public class GameWeekendTimer
{
	/// <summary>
	/// Scratch values overwritten on every property read and returned straight away; no other
	/// member reads them.
	/// </summary>
	double gwHours, gwMinutes, gwSeconds, gwDays;

    DateTime destinationTime = System.DateTime.MinValue;
    Action callbackOnTimerComplete;

	public GameWeekendTimer () 
	{

    }
	
	public GameWeekendTimer(System.DateTime _destinationTime) 
	{
		destinationTime = _destinationTime;
    }

    public static DateTime CurrentDateTime 
	{
        get
		{
			return QServerTime.GetUTC;
		}
    }

    public DateTime DestinationTime 
	{
        get
		{
			return destinationTime;
		}
		set
		{
			destinationTime = value;
		}
	}
	
    public void ClearDestinationTime() 
	{
        destinationTime = System.DateTime.MinValue;
    }

    public bool IsDestinationSet
	{
        get
		{
			return (destinationTime!=System.DateTime.MinValue);
		}
    }

    public double HoursLeft
	{
		get
		{
			gwHours = 0.0;
			
			if (IsDestinationSet == true)
				gwHours = (destinationTime - CurrentDateTime).TotalHours % 24;
			
			return gwHours;
		}
	}
	
	public double MinutesLeft
	{
		get
		{
			gwMinutes = 0.0;
			
			if (IsDestinationSet == true)
				gwMinutes = (destinationTime - CurrentDateTime).TotalMinutes % 60;
			
			return gwMinutes;
		}
	}
	
	public double DaysLeft
	{
		get
		{
			gwDays = 0.0;
			
			if (IsDestinationSet == true)
				gwDays = (destinationTime - CurrentDateTime).TotalDays;
			
			return gwDays;
		}
	}

	public double SecondsLeft
	{
		get
		{
			gwSeconds = 0.0;
			
			if (IsDestinationSet == true)
				gwSeconds = (destinationTime - CurrentDateTime).TotalSeconds % 60;
			
			return gwSeconds;
		}
	}

    public string GetTimerAsString() 
	{
        if (IsDestinationSet == false)
            return string.Empty;
        
		string gwTimeAvailable = string.Empty;
		
		// The casts truncate toward zero, so 0.9 days falls through to the hours branch. Once the
		// destination has passed, every part is zero or negative, no branch matches and the result
		// is empty.
		if ((int)DaysLeft > 0)
        {
			gwTimeAvailable =  ((int)DaysLeft) + " days " + ((int)HoursLeft) + " hours";
        }
		else if ((int)HoursLeft > 0)
        {
			gwTimeAvailable = ((int)HoursLeft) + " hours " + ((int)MinutesLeft) + " mins";
        }
		else if ((int)MinutesLeft > 0)
        {
			gwTimeAvailable = ((int)MinutesLeft) + " mins " + ((int)SecondsLeft) + " Secs";
        }
		else if ((int)SecondsLeft > 0)
        {
			gwTimeAvailable = ((int)SecondsLeft) + " secs ";
		}
		
		return gwTimeAvailable;
	}


    public bool SetCallbackOnCompletion(Action callback) 
    {
		// An unset destination (MinValue) also counts as past, so the callback runs at once, is
		// not stored, and false is returned.
		if (((destinationTime - CurrentDateTime).TotalMilliseconds) < 0)
        {
			QDebug.LogError("Destination time is less than current time. then we shouldnt be here");
            if (null!=callback)
                callback();
            return false;
        }

        this.callbackOnTimerComplete = callback;
        return true;
    }

    public void ClearCallbackOnCompletion() 
    {
        this.callbackOnTimerComplete = null;
    }

    public static double TimeDifference(DateTime _from, DateTime _to)
    {
        Debug.LogWarning((_to-_from).TotalMilliseconds);
        return (_to - _from).TotalMilliseconds;
    }

	public void Update()
	{
        if(null != callbackOnTimerComplete)
        {
			// The callback is cleared after the call so later Update calls don't fire it again.
			if (((destinationTime - CurrentDateTime).TotalMilliseconds) < 0)
            {
                callbackOnTimerComplete();
                callbackOnTimerComplete = null;
            }

        }
    }
}
