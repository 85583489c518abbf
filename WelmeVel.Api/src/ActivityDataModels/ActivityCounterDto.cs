/*
 * Shapes of the activity-data response that ActivityDataService deserializes from JSON: one record
 * per user and device, with first and last upload and creation times and counters grouped by day,
 * calendar week, month and year. Each counter maps a string key to an integer count.
 */
using System;
using System.Collections.Generic;

namespace WelmeVel.Api.ActivityDataModels
{
    public class ActivityCounterDto
    {
        public string UserId { get; set; }

        public string DeviceId { get; set; }

        public string DeviceIdMaster { get; set; }

        public string SerialNumberMaster { get; set; }

        /// <summary>
        /// Nullable, so a record may arrive without upload or creation times.
        /// </summary>
        public DateTime? FirstUploadDate { get; set; }

        public DateTime? LastUploadDate { get; set; }

        public DateTime? FirstCreationDate { get; set; }

        public DateTime? LastCreationDate { get; set; }

        public List<DailyCounter> DailyCounter { get; set; }

        public List<WeeklyCounter> WeeklyCounter { get; set; }

        public List<MonthlyCounter> MonthlyCounter { get; set; }

        public List<YearlyCounter> YearlyCounter { get; set; }
    }

    public class DailyCounter
    {
        public DateTime CreateDate { get; set; }

        public Dictionary<string, int> ActivityCounter { get; set; }
    }

    /// <summary>
    /// Month, calendar week and year arrive as strings, not numbers, so callers must parse them
    /// before sorting or doing arithmetic.
    /// </summary>
    public class MonthlyCounter
    {
        public string Month { get; set; }

        public string Year { get; set; }

        public Dictionary<string, int> ActivityCounter { get; set; }
    }

    public class WeeklyCounter
    {
        public string CalenderWeek { get; set; }

        public string Year { get; set; }

        public Dictionary<string, int> ActivityCounter { get; set; }
    }

    public class YearlyCounter
    {
        public string Year { get; set; }

        public Dictionary<string, int> ActivityCounter { get; set; }
    }
}
