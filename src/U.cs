/*
 * Static helpers shared across the game: ability checks and unlocks forwarded to GameManager,
 * input reads, value remapping, position-based IDs and time formatting. The button helpers return
 * false while time is paused unless told to ignore that, and map only ButtonType.ACTION to an
 * input named "Map " plus the Settings button suffix. The time formatters split a millisecond
 * count into hours, minutes, seconds and milliseconds with integer division and remainders, and
 * pad each part through ToZeroFilledString.
 */
using UnityEngine;

public class U
{
    #region public methods

    /// <summary>
    /// Can we use this ability
    /// </summary>
    /// <param name="toCheck"> The ability in question</param>
    public static bool Can(Ability toCheck)
    {
        return GameManager.instance.AbilitiesUnlocked(toCheck);
    }

    /// <summary>
    /// Unlock the ability, return false if the ability was already unlocked
    /// </summary>
    /// <param name="toUnlock"> The ability in question</param>
    public static bool Unlock(Ability toUnlock)
    {
        return GameManager.instance.UnlockAbility(toUnlock);
    }

    public static bool GetButtonDown(ButtonType button, bool ignoreTimescale = false)
    {
        // A timeScale below 0.01 counts as paused, so input is ignored; callers that must read
        // input while paused pass ignoreTimescale as true.
        if (!ignoreTimescale && Time.timeScale < 0.01f) { return false; }

        var suffix = Settings.instance.ButtonSuffix;

        // Only ACTION is mapped and every other ButtonType returns false; with the suffix "XBOX"
        // this reads the "Map XBOX" button.
        if (button == ButtonType.ACTION) return Input.GetButtonDown("Map " + suffix);
        return false;
    }

    public static bool GetButton(ButtonType button, bool ignoreTimescale = false)
    {
        if (!ignoreTimescale && Time.timeScale < 0.01f) { return false; }

        var suffix = Settings.instance.ButtonSuffix;

        if (button == ButtonType.ACTION) return Input.GetButton("Map " + suffix);
        return false;
    }

    public static bool GetButtonUp(ButtonType button, bool ignoreTimescale = false)
    {
        if (!ignoreTimescale && Time.timeScale < 0.01f) { return false; }

        var suffix = Settings.instance.ButtonSuffix;

        if (button == ButtonType.ACTION) return Input.GetButtonUp("Map " + suffix);
        return false;
    }
    #endregion

    /// <summary>
    /// Values are read raw, without input smoothing, and any axis type not listed reads as 0.
    /// </summary>
    public static float GetAxis(AxisType axis)
    {
        switch (axis)
        {
            case AxisType.HORIZONTAL:
                return Input.GetAxisRaw("Horizontal");
            case AxisType.VERTICAL:
                return Input.GetAxisRaw("Vertical");
            case AxisType.RHORIZONTAL:
                return Input.GetAxisRaw("RHorizontal");
            case AxisType.RVERTICAL:
                return Input.GetAxisRaw("RVertical");
            default:
                return 0.0f;
        }

    }

    public static float ShakeScale()
    {
        return GameManager.instance.ShakeScale;
    }

    /// <summary>
    /// Maps value from the fromA..fromB range onto toA..toB; InverseLerp clamps, so (0, 10, 5, 100,
    /// 200) gives 150 and a value of 20 gives 200.
    /// </summary>
    public static float MapViaLerp(float fromA, float fromB, float value, float toA, float toB)
    {
        var newValue = Mathf.InverseLerp(fromA, fromB, value);

        return Mathf.Lerp(toA, toB, newValue);
    }
    public static Vector2 MapViaLerp(float fromA, float fromB, float value, Vector2 toA, Vector2 toB)
    {
        var newValue = Mathf.InverseLerp(fromA, fromB, value);

        return Vector2.Lerp(toA, toB, newValue);
    }



    /// <summary>
    /// Casting to int truncates toward zero, so positions (3.7, -2.4) and (3.1, -2.9) both give
    /// prefix + "_3,-2".
    /// </summary>
    public static string CheckableID(string prefix, Vector3 pos)
    {
        return prefix + "_" + ((int)pos.x).ToString() + "," + ((int)pos.y).ToString();
    }


    public static string HumanReadableMilliseconds(int timeInMillis)
    {
        var millis = timeInMillis % 1000;
        // E.g. 3723456 ms gives millis 456, 3723 seconds, secs 3, 62 minutes, mins 2 and hrs 1.
        var seconds = (timeInMillis / 1000);
        var secs = seconds % 60;
        var minutes = seconds / 60;
        var mins = minutes % 60;
        var hrs = minutes / 60;

        return hrs.ToZeroFilledString(1) + "h" + mins.ToZeroFilledString(2) + "m" + secs.ToZeroFilledString(2) + "s" + millis.ToZeroFilledString(3);
    }

    public static string HumanReadableSeconds(int timeInMillis)
    {
        var seconds = (timeInMillis / 1000);
        var secs = seconds % 60;
        var minutes = seconds / 60;
        var mins = minutes % 60;
        var hrs = minutes / 60;

        return hrs.ToZeroFilledString(1) + "h" + mins.ToZeroFilledString(2) + "m" + secs.ToZeroFilledString(2) + "s";
    }

    public static string HumanReadableSpeedrunFormat(int timeInMillis)
    {
        var seconds = (timeInMillis / 1000);
        var secs = seconds % 60;
        var minutes = seconds / 60;
        var mins = minutes % 60;
        var hrs = minutes / 60;

        return hrs.ToZeroFilledString(1) + ":" + mins.ToZeroFilledString(2) + ":" + secs.ToZeroFilledString(2);
    }

    public static string HumanReadableSpeedrunMilliseconds(int timeInMillis, int milliDigitCount)
    {
        var millis = timeInMillis % 1000;
        var seconds = (timeInMillis / 1000);
        var secs = seconds % 60;
        var minutes = seconds / 60;
        var mins = minutes % 60;
        var hrs = minutes / 60;

        return hrs.ToZeroFilledString(1) + ":" + mins.ToZeroFilledString(2) + ":" + secs.ToZeroFilledString(2) + "." + millis.ToZeroFilledString(3, milliDigitCount);
    }

    public static long TimeInMilliseconds(float time = 0)
    {
        // A positive time in seconds is converted to milliseconds and truncated, e.g. 1.5 gives
        // 1500; zero or a negative time falls back to the current unscaled game time.
        if (time > 0) { return (long)(time * 1000); }

        return (long)(Time.unscaledTime * 1000);
    }

    public static int GetPlace(int value, int place)
    {
        // Extracts the decimal digit at place (1, 10, 100 and so on): for value 4732 and place 10,
        // (4732 % 100 - 4732 % 10) / 10 = (32 - 2) / 10 = 3.
        return ((value % (place * 10)) - (value % (place))) / place;
    }

}
