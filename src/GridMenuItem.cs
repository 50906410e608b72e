/*
 * Cycles a five-option background setting kept under the PlayerPrefs key "background". The value
 * is reread on start and on enable, and each left or right step saves it at once.
 */
using UnityEngine;

public class GridMenuItem : MenuItem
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
        _index = PlayerPrefs.GetInt("background", 0);
        SetName();
    }

    protected override void ChangeValue(int i)
    {
        base.ChangeValue(i);
        _index = _index.AddLooped(i, 5);
        PlayerPrefs.SetInt("background", _index);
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
                return "Black - Light Grid";
            case 1:
                return "Black - No Grid";
            case 2:
                return "Blue - Light Grid";
            case 3:
                return "Blue - Dark Grid";
            case 4:
                return "Blue - No Grid";
            // A stored value outside 0 to 4 gets the same name as option 0.
            default:
                return "Black - Light Grid";
        }
    }
}
