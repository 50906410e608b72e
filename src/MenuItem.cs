/*
 * Base behaviour for one menu entry. While active, it turns Select or Return into PerformAction
 * and each left or right push into a single ChangeValue step. MenuManager switches entries with
 * Activate and Deactivate, which take their colors from the manager. The default PerformAction
 * either backs out one level or opens this entry's sub-items.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuItem : MonoBehaviour
{
    [SerializeField] protected Text _text = null;
    [SerializeField] protected string _name = null;
    [SerializeField] private Color _activeColor;
    [SerializeField] private Color _idleColor;
    [SerializeField] private MenuItem[] _subMenuItems = null;
    [SerializeField] protected MenuManager _menuManager = null;
    protected GameManager _gameManager;
    [SerializeField] private bool _backButton = false;
    private bool _inputLocked;
    protected bool _active;

    protected virtual void Start()
    {
        _gameManager = GameManager.instance;
    }

    /// <summary>
    /// OnEnable runs before Start, so the GameManager is fetched here too. The label resets to
    /// _name, which subclasses overwrite after calling base.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (!_gameManager)
        {
            _gameManager = GameManager.instance;
        }
        
        _text.text = _name;
    }

    protected virtual void Update()
    {
        if (!_active) return;
        
        if (Input.GetButtonDown("Select") || Input.GetKeyDown(KeyCode.Return))
        {
            PerformAction();
        }

        // After a step, input stays locked until both axes fall below 0.25, so a held push gives
        // one step, and the gap up to the 0.5 trigger stops a wavering stick from stepping twice.
        if (_inputLocked && U.GetAxis(AxisType.HORIZONTAL).Abs() < 0.25f && U.GetAxis(AxisType.RHORIZONTAL).Abs() < 0.25f)
            _inputLocked = false;
        if (_inputLocked) return;
        if (U.GetAxis(AxisType.HORIZONTAL) > 0.5f || U.GetAxis(AxisType.RHORIZONTAL) > 0.5f)
        {
            ChangeValue(1);
        }

        if (U.GetAxis(AxisType.HORIZONTAL) < -0.5f || U.GetAxis(AxisType.RHORIZONTAL) < -0.5f)
        {
            ChangeValue(-1);
        }
    }

    /// <summary>
    /// Overrides must call base so that the input lock is set.
    /// </summary>
    protected virtual void ChangeValue(int i)
    {
        _inputLocked = true;
    }

    public virtual void Activate()
    {
        _active = true;
        _text.color = _menuManager.ActiveColor;
    }

    public virtual void Deactivate()
    {
        _active = false;
        _text.color = _menuManager.IdleColor;
    }

    public virtual void PerformAction()
    {
        Deactivate();
        if (_backButton)
        {
            _menuManager.BackOutOfMenu();
            return;
        }
        if (_subMenuItems.Length > 0)
        {
            // The sub-menu title is this GameObject's name in capitals, not _name.
            _menuManager.OpenSubMenu(_subMenuItems, name.ToUpper());
            Activate();
        }
    }

    public virtual void Init()
    {
        
    }
}
