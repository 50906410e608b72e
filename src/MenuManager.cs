/*
 * Drives a stack-based menu in which one array of MenuItems is shown at a time and one of its
 * entries is highlighted; up or down input moves the highlight. Opening a sub-menu pushes the
 * current items, title and highlighted index onto three stacks, which backing out pops together.
 * While either menu is on, Update holds Time.timeScale at 0. TurnOffMenu hides the items, empties
 * the stacks and restores the saved time scale.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuManager : MonoBehaviour
{
    [SerializeField] private MenuItem[] _topLevelMainMenuItems;
    [SerializeField] private MenuItem[] _topLevelModuleMenuItems;
    [SerializeField] private Text _title;
    [SerializeField] private Color _activeColor;
    [SerializeField] private Color _idleColor;
    private MenuItem _parentItem;
    private MenuItem[] _activeItems;
    private int _index;
    /// <summary>
    /// These three stacks gain one entry per opened sub-menu level and are pushed, popped and
    /// cleared together, so their counts match.
    /// </summary>
    private Stack<string> _previousTitles = new Stack<string>();
    private Stack<MenuItem[]> _upperMenuLevels = new Stack<MenuItem[]>();
    private Stack<int> _parentIndexes = new Stack<int>();
    private bool _inputLocked;
    private bool _mainActive;
    private bool _characterActive;
    private int _upgradeTier;
    
    public Color ActiveColor => _activeColor;

    public Color IdleColor => _idleColor;

    public int UpgradeTier { get => _upgradeTier; set => _upgradeTier = value; }

    public bool Active { get => _mainActive || _characterActive; }

    private void Start()
    {
        TurnOnMenu();
    }

    private void Update()
    {
        if (Active)
        {
            // Set every frame while a menu is on, which overrides any other change to the time
            // scale until TurnOffMenu.
            Time.timeScale = 0;
        }
        else
        {
            return;
        }

        if (Input.GetButtonDown("Back"))
        {
            BackOutOfMenu();
        }
        
        if (_inputLocked && U.GetAxis(AxisType.VERTICAL).Abs() < 0.25f && U.GetAxis(AxisType.RVERTICAL).Abs() < 0.25f)
            _inputLocked = false;
        if (_inputLocked) return;

        // A positive vertical value moves to the previous entry and a negative one to the next.
        if (U.GetAxis(AxisType.VERTICAL) > 0.5f || U.GetAxis(AxisType.RVERTICAL) > 0.5f)
        {
            CycleMenuItem(-1);
        }

        if (U.GetAxis(AxisType.VERTICAL) < -0.5f || U.GetAxis(AxisType.RVERTICAL) < -0.5f)
        {
            CycleMenuItem(1);
        }
    }

    private void CycleMenuItem(int i)
    {
        // A step of 0 only refreshes the highlight and leaves input unlocked. The active array
        // must not be empty, since it is indexed directly.
        _inputLocked = i != 0;
        _activeItems[_index].Deactivate();
        _index = _index.AddLooped(i, _activeItems.Length);
        _activeItems[_index].Activate();
    }
    
    public void OpenSubMenu(MenuItem[] items, string name)
    {
        _upperMenuLevels.Push(_activeItems);
        _previousTitles.Push(_title.text);
        _title.text = name;
        foreach (var item in _activeItems)
        {
            item.gameObject.SetActive(false);
        }

        SetActiveItems(items);
        // SetActiveItems does not touch _index, so this still pushes the parent level's
        // highlighted index.
        _parentIndexes.Push(_index);
        _index = 0;
        CycleMenuItem(0);
    }

    public void BackOutOfMenu()
    {
        // At the top level the stacks are empty, so backing out does nothing.
        if (_parentIndexes.Count > 0)
        {
            foreach (var item in _activeItems)
            {
                item.gameObject.SetActive(false);
            }
            SetActiveItems(_upperMenuLevels.Pop());
            _title.text = _previousTitles.Pop();
            _index = _parentIndexes.Pop();
            CycleMenuItem(0);
        }
    }

    /// <summary>
    /// The stacks are not cleared here; only TurnOffMenu clears them.
    /// </summary>
    public void TurnOnMenu(bool main = true)
    {
        _mainActive = main;
        _characterActive = !main;

        if (main)
        {
            SetActiveItems(_topLevelMainMenuItems);
        }
        else
        {
            SetActiveItems(_topLevelModuleMenuItems);
        }
        
        _index = 0;
        CycleMenuItem(0);
    }

    public void TurnOffMenu()
    {
        _mainActive = false;
        _characterActive = false;
        _previousTitles.Clear();
        _upperMenuLevels.Clear();
        _parentIndexes.Clear();
        foreach (var item in _activeItems)
        {
            item.gameObject.SetActive(false);
        }

        // PlayerPrefs.GetFloat returns 0 for a missing key, so time resumes only if "timescale"
        // has been stored.
        Time.timeScale = PlayerPrefs.GetFloat("timescale");
    }

    public void SetActiveItems(MenuItem[] items)
    {
        _activeItems = items;
        foreach (var item in _activeItems)
        {
            item.gameObject.SetActive(true);
            // Every shown item starts in the idle color; the caller highlights one afterwards.
            item.Deactivate();
        }
    }
}
