using System;
using System.Globalization;

namespace General
{
    /// <summary>
    /// Date-times as OLE-automation dates and as one text form, which FormatNow and OATimeToString
    /// write and ToOATime reads back.
    /// </summary>
    public static class Convert
    {
        public const string DATE_TIME_FORMAT = "yyyy-MM-dd HH:mm:ss";

        /// <summary>One second in OLE-date units (days).</summary>
        public const double OATime_1s = 1.0 / 86400.0;

        public static double NowOATime()
        {
            return DateTime.Now.ToOADate();
        }

        public static string FormatNow()
        {
            return DateTime.Now.ToString(DATE_TIME_FORMAT, CultureInfo.InvariantCulture);
        }

        public static string OATimeToString(double fOATime)
        {
            return DateTime.FromOADate(fOATime).ToString(DATE_TIME_FORMAT, CultureInfo.InvariantCulture);
        }

        public static double ToOATime(string sDateTime)
        {
            return DateTime.ParseExact(sDateTime, DATE_TIME_FORMAT, CultureInfo.InvariantCulture).ToOADate();
        }

        /// <summary>hh:mm:ss; the hours go on past 24.</summary>
        public static string ElapsedTime(double fSeconds)
        {
            long n = (long)Math.Round(fSeconds);
            return string.Format("{0:00}:{1:00}:{2:00}", n / 3600, n / 60 % 60, n % 60);
        }
    }
}
