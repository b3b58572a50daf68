using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Reads typed values from a back-end row. Each parse returns false, and logs the key, when the key
/// is missing or its value does not parse. Booleans come as 0/1 and dates as "yyyy-MM-dd HH:mm:ss"
/// (UTC), which become Unix seconds.
/// </summary>
public static class DBHelper
{
    public static bool CustomParseInt(Dictionary<string, string> data, string key, out int value)
    {
        value = 0;
        string text;
        if (!data.TryGetValue(key, out text) || !int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        {
            Debug.LogError("Failed to parse int field " + key);
            return false;
        }
        return true;
    }

    public static bool CustomParseString(Dictionary<string, string> data, string key, out string value)
    {
        if (!data.TryGetValue(key, out value))
        {
            Debug.LogError("Failed to parse string field " + key);
            return false;
        }
        return true;
    }

    public static bool CustomParseBool(Dictionary<string, string> data, string key, out bool value)
    {
        value = false;
        string text;
        int number;
        if (!data.TryGetValue(key, out text) || !int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
        {
            Debug.LogError("Failed to parse bool field " + key);
            return false;
        }
        value = number != 0;
        return true;
    }

    public static bool CustomParseDate(Dictionary<string, string> data, string key, out long value)
    {
        value = 0;
        string text;
        DateTime date;
        if (!data.TryGetValue(key, out text) || !DateTime.TryParseExact(text, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out date))
        {
            Debug.LogError("Failed to parse date field " + key);
            return false;
        }
        value = new DateTimeOffset(date, TimeSpan.Zero).ToUnixTimeSeconds();
        return true;
    }
}
