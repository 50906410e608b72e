/*
 * Sets one AudioMixer parameter from a saved step between 0 and _steps, shown as a text bar. Left
 * and right change the step by one without wrapping, save it under _name plus "_volume" and apply
 * it, optionally playing a sample effect. Start applies the saved value and then hides the item.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SoundVolumeMenuItem : MenuItem
{
    [SerializeField] private AnimationCurve _volumeRamp;
    [SerializeField] private int _steps;
    [SerializeField] private float _maxVolume;
    [SerializeField] private bool _playEffect;
    [SerializeField] private AudioMixer m_AudioMixer;
    [SerializeField] private string _channelName;
    
    
    private int _index;

    protected override void Start()
    {
        base.Start();
        Init();
    }

    public override void Init()
    {
        SetValues();
        gameObject.SetActive(false);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        SetValues();
    }

    void SetValues()
    {
        // The default uses integer division: 10 steps give (10/5)*4 = 8.
        _index = PlayerPrefs.GetInt(_name + "_volume", (_steps / 5) * 4);
        SetName();
        SetVolume(false);
    }

    protected override void ChangeValue(int i)
    {
        base.ChangeValue(i);
        _index = Mathf.Clamp(_index + i, 0, _steps);
        PlayerPrefs.SetInt(_name + "_volume", _index);
        SetName();
        SetVolume(true);
    }

    private void SetName()
    {
        var text = "";
        for (var i = 0; i <= _steps; i++)
        {
            // With 10 steps and index 3, the bar reads ---3-------: one dash per step, with the
            // digit at the current step.
            text += i == _index ? _index.ToString(): "-";
        }

        _text.text = text;
    }

    void SetVolume(bool change)
    {
        var ratio = ((float) _index /_steps);
        
        
        var rampedRatio = _volumeRamp.Evaluate(ratio);
        
        // The step maps through the curve onto a range from -80 to _maxVolume. With 10 steps,
        // index 5, a straight curve and a maximum of 0, the value is -40, so _steps must not be 0.
        m_AudioMixer.SetFloat(_channelName, Mathf.Lerp(-80, _maxVolume, rampedRatio));

        // The sample effect plays only on a user change, not when values are loaded.
        if (_playEffect & change)
        {
            SFX.instance.PlayEffect(SFX.SFXTypes.LightGun);
        }
    }
}
