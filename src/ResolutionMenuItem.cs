/*
 * Lets the player browse a fixed list of resolutions and apply one. Left and right only move the
 * index and the pending width and height. Nothing is saved or applied until PerformAction writes
 * res_x and res_y and calls Screen.SetResolution. The entry 1921 by 1081 acts as a fullscreen
 * marker: it is labeled Fullscreen and applied as 1920 by 1080 in FullScreenWindow mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResolutionMenuItem : MenuItem
{
    public const string RES_X = "res_x";
    public const string RES_Y = "res_y";

    private int _tempResX;
    private int _tempResY;

    private int _index;

    private Settings _settings;

    private Vector2Int[] _possibleRes = new[]
    {
        new Vector2Int(1921, 1081),
        new Vector2Int(1920, 1080),
        new Vector2Int(1440,810),
        new Vector2Int(960,540),
        new Vector2Int(480,270),
    };

    protected override void Start()
    {
        base.Start();
        Init();
    }

    public override void Init()
    {
        // Only the saved width picks the entry. A width not in the list, such as the default 1081,
        // leaves _index as it was, which is 0 (Fullscreen) the first time.
        var loadedResX = PlayerPrefs.GetInt(RES_X, 1081);
        for (var i = 0; i < _possibleRes.Length; i++)
        {
            if (_possibleRes[i].x == loadedResX)
            {
                _index = i;
                break;
            }
        }

        _tempResX = _possibleRes[_index].x;
        _tempResY = _possibleRes[_index].y;
        SetName();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Init();
    }

    private void SetName()
    {
        var res = _possibleRes[_index];
        if (res == new Vector2Int(1921, 1081))
        {
            _text.text = @"< Fullscreen >";
            return;
        }
        _text.text = $@"< {res.x} x {res.y} >";
    }

    protected override void ChangeValue(int i)
    {
        base.ChangeValue(i);
        _index = _index.AddLooped(i, _possibleRes.Length);
        _tempResX = _possibleRes[_index].x;
        _tempResY = _possibleRes[_index].y;
        SetName();
    }

    /// <summary>
    /// The base action is not run, so the item stays highlighted after applying.
    /// </summary>
    public override void PerformAction()
    {
        PlayerPrefs.SetInt(RES_X, _tempResX);
        PlayerPrefs.SetInt(RES_Y, _tempResY);
        if (_tempResX == 1921 && _tempResY == 1081)
        {
            //Fullscreen, borderless window
            Screen.SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);
        }
        else
        {
            Screen.SetResolution(_tempResX, _tempResY, FullScreenMode.Windowed);
        }
    }
}
