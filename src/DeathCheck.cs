/*
 * Kills the player below a floor height, or when a box touches obstacle or enemy layers, either
 * swept from last frame's position or placed at the current one. Die records the death time, may
 * switch the respawn point to a backup, and shakes the camera. UpdateResetPos and
 * UpdateBackupResetPos supply the respawn points, and ResetPosition moves the player back after
 * one second and clears the dead state.
 */
using System.Collections;
using UnityEngine;

public class DeathCheck : MonoBehaviour
{
    [SerializeField]
    private LayerMask m_Obstacles;
    [SerializeField]
    private LayerMask _enemies;
    [SerializeField]
    private Vector2 m_Bounds;
    [SerializeField]
    private Vector2 m_SpinBounds;
    [SerializeField]
    private float _deathFloor;

    [SerializeField]
    private AudioClip m_PlayerDeathSFX;

    [SerializeField]
    private GameObject _regularCorpse;
    [SerializeField]
    private GameObject _fullDeathCorpse;

    [SerializeField]
    private GameObject _electrifiedCorpse;

    private Vector2 _posLastFrame;
    private Vector2 _posToResetTo;

    private Vector2 _backupPosToResetTo;

    private float _timeResetPosSet;
    private float _timeBackupPosSet;
    private float _timeLastDied;
    private float _timeRespawned;

    private Coroutine _delayedReset;

    private Gravity _grav;
    private RegularJump _jump;
    private Health _health;
    private GameManager _gameManager;

    // Start is called before the first frame update
    void Start()
    {

        _grav = GetComponent<Gravity>();
        _jump = GetComponent<RegularJump>();
        _health = GetComponent<Health>();
        _posLastFrame = transform.position;
        _gameManager = GameManager.instance;

    }

    private void LateUpdate()
    {
        // Every check is skipped while the game manager marks the player dead.
        if (!_gameManager.m_Dead)
        {
            var pos = transform.position;
            if(pos.y < _deathFloor)
            {
                Die();
            }

            // The sweep catches anything crossed between frames that a fast move would jump past;
            // the overlap covers what the box sits in now.
            RaycastHit2D obstacleHit = Physics2D.BoxCast(_posLastFrame, m_Bounds, 0.0f, (Vector2)pos - _posLastFrame, ((Vector2)pos - _posLastFrame).magnitude, m_Obstacles);
            bool overlapObstacle = Physics2D.OverlapBox(pos, m_Bounds, 0.0f, m_Obstacles);

            GameObject enemyHit = Physics2D.BoxCast(_posLastFrame, m_Bounds, 0.0f, (Vector2)pos - _posLastFrame, ((Vector2)pos - _posLastFrame).magnitude, _enemies).collider?.gameObject;
            bool overlapEnemy = Physics2D.OverlapBox(pos, m_Bounds, 0.0f, _enemies);
            if (obstacleHit || overlapObstacle || enemyHit != null || overlapEnemy)
            {
                Die();
            }
            // Stored only while alive. InformOfTeleport also sets it, so a teleport is not swept
            // as movement.
            _posLastFrame = pos;
        }
    }

    public void Die(bool fullDeathKnown = false, bool electrified = false)
    {
        _timeLastDied = Time.time;
        CheckIfBackupPosShouldBeUsed();
        CameraFollow.instance.Shake(2, 0.5f);
    }

    IEnumerator ResetPosition()
    {
        // Waits on scaled time, so a timeScale of 0 holds the reset.
        yield return new WaitForSeconds(1);

        // Setting _posLastFrame too keeps the next sweep from spanning the jump back.
        _posLastFrame = _posToResetTo;
        transform.position = _posToResetTo;
        _timeRespawned = Time.time;
        _grav.Reset();
        

        _gameManager.SetDead(false);
       
    }

    public void UpdateBackupResetPos(Vector2 pos, TransitionDirection transition)
    {
        Vector2 newPos = pos;
        // Up and Down shift the point one unit vertically; Sideways keeps it as given.
        switch (transition)
        {
            case TransitionDirection.Up:
                newPos += Vector2.up;
                break;
            case TransitionDirection.Down:
                newPos += Vector2.down;
                break;
            case TransitionDirection.Sideways:
                break;
        }
        _backupPosToResetTo = newPos;



        _timeBackupPosSet = Time.time;
    }

    public void UpdateResetPos(Vector2 pos)
    {
        // Lifts the point 0.125 units; the check below lets a point set just after a death give
        // way to the backup.
        _posToResetTo = pos + Vector2.up * 0.125f;
        _timeResetPosSet = Time.time;
        CheckIfBackupPosShouldBeUsed();
    }

    public void CheckIfBackupPosShouldBeUsed()
    {
        // The backup is chosen when the last death lies within 1 s of the reset point being set,
        // 1.2 s of the backup being set, or 0.5 s of the last respawn.
        if (((_timeLastDied - _timeResetPosSet).Abs() < 1) || ((_timeLastDied - _timeBackupPosSet).Abs() < 1.2f)
            || ((_timeLastDied - _timeRespawned).Abs() < 0.5f))
        {
            _posToResetTo = _backupPosToResetTo;
        }
    }

    public void InformOfTeleport(Vector3 position)
    {
        _posLastFrame = position;
    }

    public void Electrify()
    {
        Die(true, true);
    }

    public void CancelReset()
    {
        if (_delayedReset != null)
        {
            StopCoroutine(_delayedReset);
        }
    }
}
