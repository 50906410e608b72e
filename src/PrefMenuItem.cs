/*
 * Shows a boolean preference as On or Off and flips it on any left or right step. Each Preference
 * maps to one PlayerPrefs key and one default through the two switches. GetPref reads the value
 * the same way, with a stored 1 meaning on, so game code sees what the menu shows.
 */
using System;
using UnityEngine;

public class PrefMenuItem : MenuItem
{
    [SerializeField]
    private Preference _preference;

    protected override void Start()
    {
        base.Start();
        SetName();
    }

    protected override void ChangeValue(int i)
    {
        base.ChangeValue(i);
        // Both directions toggle. The stored value, or 1 when absent since every default is true,
        // is replaced by 1 minus itself, so 1 becomes 0 and 0 becomes 1.
        var val = PlayerPrefs.GetInt(PreferenceID(_preference), PreferenceDefault(_preference) ? 1 : 0);
        val = 1 - val;
        PlayerPrefs.SetInt(PreferenceID(_preference), val);
        SetName();
        // Switching the tutorials preference calls TutorialManager.ResetTutorialPrefs in either
        // direction.
        if (_preference == Preference.Tutorials){
            TutorialManager.ResetTutorialPrefs();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        SetName();
    }

    private void SetName()
    {
        var value = PlayerPrefs.GetInt(PreferenceID(_preference), PreferenceDefault(_preference) ? 1 : 0);
        _text.text = "< " + (value == 1 ? "On" : "Off") + " >";
    }

    public static string PreferenceID(Preference preference)
    {
        switch (preference)
        {
            case Preference.Decals:
                return "pref_decals";
            case Preference.Tutorials:
                return "pref_tutorials";
            case Preference.ShellVisuals:
                return "pref_shell_visuals";
            case Preference.MiniHUD:
                return "mini_hud_visuals";
            case Preference.PeacefulIntro:
                return "peaceful_intro";
            case Preference.Glow:
                return "glow";
            default:
                // A Preference without a case throws, here and in PreferenceDefault, so a new
                // value needs entries in both switches.
                throw new ArgumentOutOfRangeException(nameof(preference), preference, null);
        }
    }

    public static bool PreferenceDefault(Preference preference)
    {
        switch (preference)
        {
            case Preference.Decals:
                return true;
            case Preference.Tutorials:
                return true;
            case Preference.ShellVisuals:
                return true;
            case Preference.MiniHUD:
                return true;
            case Preference.PeacefulIntro:
                return true;
            case Preference.Glow:
                return true;
            default:
                throw new ArgumentOutOfRangeException(nameof(preference), preference, null);
        }
    }

    public static bool GetPref(Preference preference)
    {
        return PlayerPrefs.GetInt(PreferenceID(preference), PreferenceDefault(preference) ? 1 : 0) == 1;
    }
}
