/*
 * Cycles a five-option shake setting stored under "shake_amount", saving each change at once. It
 * is reread on start and on enable, and the default 2 is labeled Full.
 */
using UnityEngine;

public class ShakeMenuItem : MenuItem
{
    private int _index;

    protected override void Start()
    {
        SetValues();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        SetValues();
    }

    void SetValues()
    {
        _index = PlayerPrefs.GetInt("shake_amount", 2);
        SetName();
    }

    protected override void ChangeValue(int i)
    {
        base.ChangeValue(i);
        _index = _index.AddLooped(i, 5);
        PlayerPrefs.SetInt("shake_amount", _index);
        SetName();
    }

    private void SetName()
    {
        var name = NameFromIndex();
        _text.text = "< " + name + " >";
    }

    string NameFromIndex()
    {
        switch (_index)
        {
            case 0:
                return "Minimal";
            case 1:
                return "Reduced";
            case 2:
                return "Full";
            case 3:
                return "Too Much";
            case 4:
                return "None";
            default:
                // Index 4 is None and index 0 is Minimal; a stored value outside 0 to 4 is shown
                // as Full.
                return "Full";
        }
    }
}
