/*
 * Formats a time in seconds as minutes, seconds and hundredths joined by colons, e.g. 125.5 gives
 * "02:05:50". Each part below 1 shows as "00", and parts of 10 or more print unpadded, so 100
 * minutes shows as "100".
 */
using UnityEngine;

public static class Utils
{
    public static string GetFormattedTimeString(float timer)
    {
        float raw = Mathf.Floor(timer);
        float mils = Mathf.Floor((timer - raw) * 100.0f);
        float mins = Mathf.Floor(raw / 60.0f);
        raw %= 60.0f;

        return AddZerosToTimeString(mins) + ":" + AddZerosToTimeString(raw) + ":" + AddZerosToTimeString(mils);
    }

    public static string AddZerosToTimeString(float input)
    {
        string output = "00";

        if (input >= 10)
        {
            output = input.ToString();
        }
        else if (input >= 1)
        {
            output = "0" + input.ToString();
        }

        return output;
    }
}
