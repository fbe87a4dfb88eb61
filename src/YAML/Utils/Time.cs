using System;
using System.Globalization;

namespace MagicalMounts.YAML.Utils;

public static class Time
{
    /// <summary>
    /// Parses time string in "HH:mm" format or decimal format
    /// </summary>
    public static float ParseTimeString(string timeString)
    {
        // Empty or null text gives 0.
        if (string.IsNullOrEmpty(timeString))
            return 0f;

        // First try to parse as a float (backward compatibility)
        if (float.TryParse(timeString, NumberStyles.Float, CultureInfo.InvariantCulture, out var floatValue))
            return floatValue;

        // Try to parse as time string
        if (timeString.Contains(":"))
        {
            // Only "H:m" with exactly one colon, hours 0 to 23 and minutes 0 to 59 is accepted;
            // anything else falls through to 0.
            var parts = timeString.Split(':');
            if (parts.Length == 2 &&
                int.TryParse(parts[0], out var hours) &&
                int.TryParse(parts[1], out var minutes))
            {
                // For example, "18:30" gives (18 + 30 / 60) / 24 = 0.7708.
                if (hours >= 0 && hours < 24 && minutes >= 0 && minutes < 60)
                    return (hours + minutes / 60f) / 24f;
            }
        }

        // Default to morning if parsing fails
        return 0f;
    }

    /// <summary>
    /// Converts time fraction to "HH:mm" format
    /// </summary>
    public static string FormatTimeString(float fraction)
    {
        // The result is truncated to whole minutes, so 0.5 gives 720 minutes, "12:00". A fraction
        // of 1 or more gives hours of 24 or higher.
        var totalMinutes = (int)(fraction * 24f * 60f);
        var hours = totalMinutes / 60;
        var minutes = totalMinutes % 60;
        return $"{hours:D2}:{minutes:D2}";
    }
}
