/*
 * Tracks a countdown against the wall clock. Each SetTime overload stores the requested length in
 * whole seconds and an absolute expiration time. Every remaining-time property recomputes
 * expiration minus DateTime.Now on each read, so nothing needs ticking. Constructors only set id
 * and/or name and then call SetTime. Setting expirationDateTime directly moves the end without
 * updating setTimeSec, which ProgressValue divides by.
 */
using UnityEngine;
using System;

namespace FenbeNia
{
    [Serializable]
    public class Timer
    {
        public Timer() { }

        public Timer(int id, int sec)
        {
            this.id = id;

            SetTime(sec);
        }

        public Timer(int id, float sec)
        {
            this.id = id;

            SetTime(sec);
        }

        public Timer(int id, DateTime dateTime)
        {
            this.id = id;

            SetTime(dateTime);
        }

        public Timer(string name, int sec)
        {
            this.name = name;

            SetTime(sec);
        }

        public Timer(string name, DateTime dateTime)
        {
            this.name = name;

            SetTime(dateTime);
        }

        public Timer(int id, string name, int sec)
        {
            this.id = id;
            this.name = name;

            SetTime(sec);
        }

        public Timer(int id, string name, DateTime dateTime)
        {
            this.id = id;
            this.name = name;

            SetTime(dateTime);
        }

        public virtual int id { get; set; }

        public virtual string name { get; set; }

        public virtual int setTimeSec { get; private set; }

        public virtual DateTime expirationDateTime { get; set; }

        /// <summary>
        /// Hours and days are dropped, so 1 h 05 m 30 s left shows 05:30; each negative component
        /// shows as 00.
        /// </summary>
        public virtual string RemainingTimeMS { get { return string.Format("{0:00}:{1:00}", (RemainingTimeHMS.Minutes >= 0 ? RemainingTimeHMS.Minutes : 0), (RemainingTimeHMS.Seconds >= 0 ? RemainingTimeHMS.Seconds : 0)); } }
        /// <summary>
        /// Days are discarded, so 1 day 2 h left gives 02:00:00.
        /// </summary>
        public virtual TimeSpan RemainingTimeHMS { get { TimeSpan ts = (expirationDateTime - DateTime.Now); return new TimeSpan(ts.Hours, ts.Minutes, ts.Seconds); } }
        public virtual string RemainingTimeHMS2String { get { return string.Format("{0:00}:{1:00}:{2:00}", (RemainingTimeHMS.Hours >= 0 ? RemainingTimeHMS.Hours : 0), (RemainingTimeHMS.Minutes >= 0 ? RemainingTimeHMS.Minutes : 0), (RemainingTimeHMS.Seconds >= 0 ? RemainingTimeHMS.Seconds : 0)); } }
        public virtual TimeSpan RemainingTimeDHMS { get { TimeSpan ts = (expirationDateTime - DateTime.Now); return new TimeSpan(ts.Days, ts.Hours, ts.Minutes, ts.Seconds); } }
        public virtual TimeSpan RemainingTimeDHMSM { get { TimeSpan ts = (expirationDateTime - DateTime.Now); return new TimeSpan(ts.Days, ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds); } }

        public void SetTime(int sec)
        {
            setTimeSec = sec;
            expirationDateTime = DateTime.Now.AddSeconds(setTimeSec);
        }

        public void SetTime(float sec)
        {
            // The stored length truncates but the expiration keeps the fraction: 2.5 gives
            // setTimeSec 2 and an end 2500 ms away.
            setTimeSec = (int)sec;
            expirationDateTime = DateTime.Now.AddMilliseconds(sec * 1000);
        }

        public void SetTime(DateTime dateTime)
        {
            // A dateTime already in the past yields a negative setTimeSec.
            setTimeSec = (int)(dateTime - DateTime.Now).TotalSeconds;
            expirationDateTime = dateTime;
        }

        public bool IsTimeOver()
        {
            // Uses the millisecond-precision span, so the timer counts as over as soon as the
            // remaining time reaches zero, not after the last whole second.
            if(RemainingTimeDHMSM.TotalMilliseconds <= 0)
                return true;
            return false;
        }

        /// <summary>
        /// For a 90 s timer with 60 s left, forward gives 60/90 = 0.667 and reverse gives 30/90 =
        /// 0.333; a setTimeSec of 0 makes the result non-finite.
        /// </summary>
        public double ProgressValue(bool reverse = false)
        {
            if (reverse)
            {
                return (setTimeSec - RemainingTimeDHMS.TotalSeconds) / setTimeSec;
            }
            else
            {
                return (RemainingTimeDHMS.TotalSeconds) / setTimeSec;
            }
        }
    }

}
