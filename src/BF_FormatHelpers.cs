/*
 * Static helpers that turn integers into display strings: a number with group separators, and a
 * count of seconds as a duration. Each duration method builds a TimeSpan from the seconds and
 * reads its Days, Hours, Minutes and Seconds parts. Where the output has no day unit, days are
 * folded into hours as Days * 24. HourForInfo and HourForInfoShort give the same output: the
 * largest nonzero unit, plus the next unit down when that one is nonzero.
 */
using System;
using System.Globalization;
using UnityEngine;

public static class BF_FormatHelpers
{
    public static string FormatNumber(int number, string separator = ",")
    {
        // The "#,#" custom format renders zero as an empty string, so zero is returned here
        // explicitly.
        if (number == 0)
            return "0";

        // InvariantCulture's NumberFormatInfo is read-only and setting its separator would throw,
        // so a writable clone is changed instead.
        NumberFormatInfo numberFormat = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
        numberFormat.NumberGroupSeparator = separator;

        // For example, 1234567 with " " gives "1 234 567".
        return number.ToString("#,#", numberFormat);
    }

    public static string FormatGeneralUseTimer(int totalSeconds, string template, bool withDays = false)
    {
        // For example, 90061 seconds becomes 1 day, 1 hour, 1 minute and 1 second.
        TimeSpan ts = new TimeSpan(0, 0, totalSeconds);

        // With days, {h} is the hour within the day and is not padded, while minutes and seconds
        // are always two digits. Placeholders missing from the template are simply skipped.
        if (withDays)
            return template.Replace("{d}", ts.Days.ToString()).Replace("{h}", ts.Hours.ToString()).Replace("{m}", ts.Minutes.ToString("00")).Replace("{s}", ts.Seconds.ToString("00"));
        else
            return template.Replace("{h}", ((ts.Days * 24) + ts.Hours).ToString("00")).Replace("{m}", ts.Minutes.ToString("00")).Replace("{s}", ts.Seconds.ToString("00"));
    }

    public static string FormatHour(int totalSeconds)
    {
        TimeSpan ts = new TimeSpan(0, 0, totalSeconds);
        int hours = (ts.Days * 24) + ts.Hours;
        string minutes, seconds;

        // Minutes and seconds are padded by hand to two digits.
        if (ts.Minutes > 9)
            minutes = ts.Minutes.ToString();
        else
            minutes = "0" + ts.Minutes;

        if (ts.Seconds > 9)
            seconds = ts.Seconds.ToString();
        else
            seconds = "0" + ts.Seconds;

        // Under one hour the output is "mm:ss", so 125 gives "02:05". Otherwise hours are not
        // padded, so 3725 gives "1:02:05".
        if (hours <= 0)
            return string.Format("{0}:{1}", minutes, seconds);

        return string.Format("{0}:{1}:{2}", hours.ToString(), minutes, seconds);
    }

    public static string HourForInfo(int totalSeconds)
    {
        TimeSpan ts = new TimeSpan(0, 0, totalSeconds);

        // Only two units ever show, so 86460 (1 day, 0 hours, 1 minute) gives "1d" and the minute
        // is dropped.
        if (ts.Days != 0)
        {
            if (ts.Hours == 0)
                return string.Format("{0}d", ts.Days);

            return string.Format("{0}d {1}h", ts.Days, ts.Hours);
        }

        if(ts.Hours != 0)
        {
            if (ts.Minutes == 0)
                return string.Format("{0}h", ts.Hours);

            return string.Format("{0}h {1}m", ts.Hours, ts.Minutes);
        }

        if(ts.Minutes != 0)
        {
            if (ts.Seconds == 0)
                return string.Format("{0}m", ts.Minutes);

            return string.Format("{0}m {1}s", ts.Minutes, ts.Seconds);
        }

        // Zero seconds gives "0s".
        return string.Format("{0}s", ts.Seconds);
    }

    public static string HourForInfoShort(int totalSeconds)
    {
        TimeSpan ts = new TimeSpan(0, 0, totalSeconds);

        if (ts.Days != 0)
        {
            if (ts.Hours == 0)
                return string.Format("{0}d", ts.Days);

            return string.Format("{0}d {1}h", ts.Days, ts.Hours);
        }

        if (ts.Hours != 0)
        {
            if (ts.Minutes == 0)
                return string.Format("{0}h", ts.Hours);

            return string.Format("{0}h {1}m", ts.Hours, ts.Minutes);
        }

        if (ts.Minutes != 0)
        {
            if (ts.Seconds == 0)
                return string.Format("{0}m", ts.Minutes);

            return string.Format("{0}m {1}s", ts.Minutes, ts.Seconds);
        }

        return string.Format("{0}s", ts.Seconds);
    }
}
