/*
 * Keeps story time for the championship. A singleton that survives scene loads fixes the
 * championship start, turns week and weekday into a calendar date, and turns minute of day into an
 * hour and part of day for display.
 */
using OL;
using System;
using UnityEngine;

namespace FootballDrama
{
    public class FVTimeManager : SimpleGameTimeManager
    {
        [Header("Time configuration")]
        public int YearChampionshipStarts; // eg. 2023
        public int SundayBeforeChampionshipStarts; // day of the year
        [Header("Player match play time (comp.)")]        
        public float CurrentMatchElapsedTime;
        [Header("Player in week time (comp.)")]
        public float CurrentStoryWeekElapsedTime;
        [Header("In story time (comp.)")]
        public DayOfWeek CurrentDayOfWeek;
        public int WeekOfChampionship; // eg. 1
        public float DayStartedAt;
        public int MinuteOfDay;
        public StateOfDay DayState;

        public enum StateOfDay { MORNING, AFTERNOON, EVENING, NIGHT };

        void Awake()
        {
            // Only the first instance registers and survives scene loads; any later copy destroys
            // its own object.
            if (FVTimeManager.InjectedReferrableInstance == null)
            {
                FVTimeManager.InjectedReferrableInstance = this;
                Setup();
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public static FVTimeManager I()
        {
            return (FVTimeManager)FVTimeManager.InjectedReferrableInstance;
        }

        public void Setup()
        {
            YearChampionshipStarts = 2023;
            // Stores only the day of year; ComputeGameWorldStoryDate turns it back into a date of
            // YearChampionshipStarts.
            SundayBeforeChampionshipStarts = new DateTime(YearChampionshipStarts, 8, 6).DayOfYear;
        }

        public DateTime ComputeGameWorldStoryDate()
        {            
            var dayBeforeFirstSunday = new DateTime(YearChampionshipStarts, 1, 1).AddDays(SundayBeforeChampionshipStarts - 1);
            // Each week adds 7 days and DayOfWeek adds 0 for Sunday up to 6 for Saturday: week 3
            // on a Tuesday lands 7 * 2 + 2 = 16 days after the stored day.
            var dayStoryHasArrived = dayBeforeFirstSunday.AddDays(((7 * (WeekOfChampionship - 1)) + (int)CurrentDayOfWeek));
            return dayStoryHasArrived;
        }

        public string StoryTimeDescription()
        {
            UpdateStateOfDay();
            // Truncates minutes to a whole hour: minute 810 shows hour 13.
            return ComputeGameWorldStoryDate().ToString("dddd, d MMMM") + ".\nHour " + (int)(MinuteOfDay / 60f) + " " + DayState;
        }

        void UpdateStateOfDay()
        {
            // Ranges are tried in order, so a minute matching two adjacent ranges takes the
            // earlier part of day; any minute that matches none of the three ranges is NIGHT.
            if (TT.Between(MinuteOfDay, 06 * 60, 13 * 60, true))
            {
                DayState = StateOfDay.MORNING;
            }
            else if (TT.Between(MinuteOfDay, 13 * 60, 18 * 60, true))
            {
                DayState = StateOfDay.AFTERNOON;
            }
            else if (TT.Between(MinuteOfDay, 18 * 60, 23 * 60, true))
            {
                DayState = StateOfDay.EVENING;
            }
            else
            {
                DayState = StateOfDay.NIGHT;
            }
        }

        public override void OnUpdate()
        {
        }
    }
}
