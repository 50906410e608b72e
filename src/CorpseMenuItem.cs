/*
 * Cycles a four-option corpse setting kept under the PlayerPrefs key "corpse". The value is reread
 * whenever the item starts or is enabled, each left or right step saves it at once, and the label
 * shows the option name between arrows.
 */
using UnityEngine;

public class CorpseMenuItem : MenuItem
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
        _index = PlayerPrefs.GetInt("corpse", 0);
        SetName();
    }

    protected override void ChangeValue(int i)
    {
        base.ChangeValue(i);
        _index = _index.AddLooped(i, 4);
        PlayerPrefs.SetInt("corpse", _index);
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
                return "Full";
            case 1:
                return "None";
            case 2:
                return "Minimal";
            case 3:
                return "Reduced";
            // A stored value outside 0 to 3 is labeled Full, the same as 0.
            default:
                return "Full";
        }
    }
}
