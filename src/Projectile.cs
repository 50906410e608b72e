/*
 * Moves a bullet itself each frame along _direction, instead of through physics velocity. Init
 * must run first, then Fire or AddForce set the heading and call Reset. Update steers homing and
 * re-aiming types, linecasts against geometry and circle-casts against actors, and hits go to
 * Health.ChangeHealth. OnTriggerEnter2D is a second path for hits. Despawn destroys bullets of the
 * player type and returns every other type to the shared ProjPool by type. Player bullets are
 * listed in CurrentlyActivePlayerProjectiles while alive, so PlayerHealth can clear them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public enum ProjTypes {player,selfAimReg,selfAimHeat, selfPropReg, selfPropHeat, selfHomingReg, selfReAimReg};

    /// <summary>
    /// Key used for pooling and steering. The player type is destroyed instead of pooled.
    /// </summary>
    [SerializeField] ProjTypes m_Type;
    [SerializeField] float m_Speed;

    Transform m_Player;

    bool m_Pools = false, m_HeatBullet = false;

    [SerializeField] float m_Damage;
    [SerializeField] float m_MaxDistance;
    [SerializeField] private float m_UpwardsThrust;
    [SerializeField] private float m_FallSpeed,m_Height;

    [SerializeField] private float m_TurnSpeed, m_TurnSpeedAltered;

    [SerializeField] float _turnLifetime;
    [SerializeField] float _turnDecay;

    [SerializeField] float _reAimDelay;
    bool _turnAltered;

    bool _reAimed;

    /// <summary>
    /// Set by Reset. The turn-decay and re-aim timers count from it.
    /// </summary>
    float _spawnTime;

    float _initialTurnSpeed, _initialTurnSpeedAltered;
    int _initialPenetrateCount;

    Vector3 _startPos;
    /// <summary>
    /// Squared roguelite travel range, set in AddForce and read by FixedUpdate.
    /// </summary>
    float _sqrTravelDistance;

    [SerializeField] bool m_Lob, m_Penetrate, m_Explode,
        _chainExplosion;
    [SerializeField] int _chainBounces;

    [SerializeField] float m_ExplosionRadius;
    [SerializeField] int m_PenetrateCount;

    bool m_CanPenetrate = true;

    [SerializeField] GameObject m_VisualObject;
    Vector3 m_VisualPosition;

    [SerializeField] GameObject m_KilledPlayerIndicator;

    [SerializeField] GameObject m_Explosion, m_PeneExplosion, m_Source;

    [SerializeField] bool m_PlayerBullet, m_IgnoreOtherEnemies;

    [SerializeField] LayerMask m_EnemyLayers,m_InstaBlockLayers;
    [SerializeField] LayerMask _geometryLayers;
    [SerializeField] LayerMask _actorLayers;

    /// <summary>
    /// Knockback direction passed to ChangeHealth. Only AddForce sets it, while _direction is the
    /// movement velocity.
    /// </summary>
    Vector2 m_Direction;

    public TrailRenderer TrailR => tr;

    Vector3 m_SpawnPoint;

    float m_SqrMaxDistance, m_SqrDistFromSpawnPoint, m_Ratio, m_Radius;
    [SerializeField] float _projRadius;
    private Vector3 _direction;
    /// <summary>
    /// The bullet's end position from the previous frame, used by the fallback actor cast.
    /// </summary>
    private Vector3 _lastFramePos;

    private float _speed;
    /// <summary>
    /// Stops a second despawn or hit after the first one in the same frame.
    /// </summary>
    private bool _despawned;

    /// <summary>
    /// Set by Fire and handed to PlayerHealth as the attacker's sprite.
    /// </summary>
    Sprite m_FirerSprite;

    TrailRenderer tr;
    private void Awake()
    {
        // Kept so Reset can restore turn speeds that homing decays, and the penetrations that hits
        // use up, during a bullet's life.
        _initialTurnSpeed = m_TurnSpeed;
        _initialTurnSpeedAltered = m_TurnSpeedAltered;
        _initialPenetrateCount = m_PenetrateCount;
    }
    private Transform _transform;
    private void Start()
    {
        _transform = transform;
        m_SpawnPoint = transform.position;
        m_SqrMaxDistance = m_MaxDistance * m_MaxDistance;
        // With the Glow preference off, the light objects are destroyed.
        if (!PrefMenuItem.GetPref(Preference.Glow))
        {
            foreach (GameObject l in lights)
            {
                Destroy(l);
            }
        }
        // Player bullets register so they can be cleared when the player starts bleeding. Other
        // bullets cache the player as their target.
        if (m_PlayerBullet == true)
        {
            PublicVars.instance.CurrentlyActivePlayerProjectiles.Add(this);
        }
        else
        {
            m_Player = PublicVars.instance.Player;
        }

        // The collider radius is used for the insta-block overlap test in OnTriggerEnter2D.
        m_Radius = GetComponent<CircleCollider2D>().radius;
    }

    public void SetSourceObject(GameObject source)
    {
        m_Source = source;
    }

    [SerializeField] GameObject[] lights;

    void Update()
    {
        if (m_Type == ProjTypes.selfHomingReg)
        {
            // Slerps the velocity toward the player's offset at one of two turn rates, then
            // rescales it to _speed, so homing changes the heading but never the speed.
            _direction = (Vector3.Slerp(_direction, (m_Player.transform.position - _transform.position), (_turnAltered ? m_TurnSpeedAltered : m_TurnSpeed) * Time.deltaTime).normalized) * _speed;
            //offset is the angle off center up, 180 off center down, initial angle is the direction thrown times
            float angle = Mathf.Atan2(_direction.y, _direction.x) * 180 / 3.14159f;
            // 3.14159 is used as pi to turn radians into degrees for the Z rotation.
            this.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));

            // After _turnLifetime seconds both turn rates fall by _turnDecay per second and stop
            // at 0. E.g. a rate of 4 with a decay of 2 reaches zero 2 seconds later, and then the
            // bullet flies straight.
            if (Time.time > _spawnTime + _turnLifetime)
            {
                m_TurnSpeed -= _turnDecay * Time.deltaTime;
                if (m_TurnSpeed < 0)
                {
                    m_TurnSpeed = 0;
                }
                m_TurnSpeedAltered -= _turnDecay * Time.deltaTime;
                if (m_TurnSpeedAltered < 0)
                {
                    m_TurnSpeedAltered = 0;
                }
            }
        }
        // Happens once per shot: after _reAimDelay the heading snaps toward the player at the same
        // speed.
        if (m_Type == ProjTypes.selfReAimReg && !_reAimed && Time.time > _spawnTime + _reAimDelay)
        {
            _reAimed = true;
            _direction = ((m_Player.transform.position - _transform.position).normalized) * _speed;
        }

        Vector3 startPosition = _transform.position;
        // The position the bullet will reach this frame. Both casts test the segment up to it.
        Vector3 predictedPosition = startPosition + _direction * Time.deltaTime;
        Debug.DrawLine(startPosition, predictedPosition, Color.green, 1);
        // The geometry linecast is a thin line; actors are tested separately with the bullet's
        // radius.
        RaycastHit2D geometryCheck = Physics2D.Linecast(startPosition, predictedPosition, _geometryLayers);
        if (geometryCheck)
        {
            _transform.position = geometryCheck.point;
            Despawn(geometryCheck.transform.gameObject);
        }

        Vector3 actorCastDirection = predictedPosition - startPosition;
        // Sweeps a circle of _projRadius along this frame's step, so a fast bullet cannot pass
        // through an actor between frames.
        RaycastHit2D actorHit = Physics2D.CircleCast(startPosition, _projRadius, actorCastDirection, actorCastDirection.magnitude, _actorLayers);
        if (!actorHit)
        {
            // On a miss, a second cast covers the gap from _lastFramePos to this frame's start.
            actorCastDirection = startPosition - _lastFramePos;
            actorHit = Physics2D.CircleCast(_lastFramePos, _projRadius, actorCastDirection, actorCastDirection.magnitude, _actorLayers);
        }

        if (actorHit && !_despawned)
        {
            bool despawnProjectile = true;
            // Anything that is the firing object is ignored and does not stop the bullet.
            if (actorHit.collider.gameObject != m_Source)
            {
                // With m_IgnoreOtherEnemies, only Player-tagged actors take damage, but any actor
                // hit still despawns the bullet here.
                if (!m_IgnoreOtherEnemies || actorHit.collider.tag == "Player")
                {
                    // Shields and actors without Health take no damage but still stop the bullet.
                    if (actorHit.collider.tag != "EnemyShield" && actorHit.collider.gameObject.GetComponent<Health>())
                    {
                        Health health = actorHit.collider.gameObject.GetComponent<Health>();
                        // Only the player's health takes the firer sprite.
                        if (health is PlayerHealth)
                        {
                            health.ChangeHealth(-m_Damage, m_Direction, m_FirerSprite);
                        }
                        else
                        {
                            health.ChangeHealth(-m_Damage, m_Direction);
                        }
                        // Each damaging hit uses one penetration. With a count of 3, the first two
                        // hits leave the bullet flying, and the third unlocks the achievement and
                        // despawns it.
                        if (m_Penetrate)
                        {
                            m_PenetrateCount--;
                            if (m_PenetrateCount == 0)
                            {
                                GameManager.instance.AchievementManager.UnlockAchievement(Achievement.Penetrator);
                                //if we're out of penetrations, disappear like normal below
                            }
                            else
                            {
                                despawnProjectile = false;
                                //Checking factor in this line to decide whether to despawn below
                            }
                        }
                    }
                }
            }
            if (despawnProjectile)
            {
                // Snaps to the contact point so the hit effect spawns where the actor was touched.
                _transform.position = actorHit.point;
                Despawn(actorHit.transform.gameObject);
            }
        }
        // _lastFramePos matches the new position, so next frame's fallback cast starts here.
        _transform.position = predictedPosition;
        _lastFramePos = predictedPosition;
    }

    private void FixedUpdate()
    {
        if (m_Type == ProjTypes.selfHomingReg)
        {
            // A 2% chance per physics step to switch between the two turn rates gives homing
            // bullets an uneven curve.
            if (UnityEngine.Random.value < 0.02f)
            {
                _turnAltered = !_turnAltered;
            }
        }

        // Roguelite player bullets lower their visual from m_Height to 0 over their range, then
        // vanish without damaging anything.
        if (m_PlayerBullet)
        {
            if (Settings.Roguelite)
            {
                m_SqrDistFromSpawnPoint = Vector3.SqrMagnitude(transform.position - m_SpawnPoint);

                // The fraction compares squared distances, so it is not linear in distance. With a
                // range of 10, a bullet 5 units out gives 25/100 = 0.25 and has dropped a quarter
                // of its height.
                float travelFraction = Mathf.InverseLerp(/*from*/0, /*to*/_sqrTravelDistance, m_SqrDistFromSpawnPoint);
                float newY = Mathf.Lerp(m_Height, 0f, travelFraction);

                m_VisualObject.transform.localPosition = Vector3.up * newY;

                if (travelFraction >= 1)
                {
                    Despawn();
                }
            }
            return;

        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Stops a bullet that already despawned this frame from hitting again.
        if (_despawned||other.gameObject == null)
        {
            return;
        }

        bool despawnProjectile = true;

        // Touching an insta-block layer despawns the bullet at once, with no damage.
        if (Physics2D.OverlapCircle(transform.position, m_Radius, m_InstaBlockLayers))
        {
            Despawn(other.gameObject);
            return;
        }

        // Needs a source. Anything in the hierarchy under the firer is skipped, and with no source
        // or a destroyed one this path does nothing.
        if (other.gameObject && m_Source)
        {
            //This looks terrible, but only way i could make bullets despawn on despawning enemies and not crash game
            if (other.gameObject.transform.root != m_Source.transform)
            {
                //Check if we care about this thing
                //Essentially, for players' bullets, we ignore all enemies but the player
                //Intended for rogue, but maybe useful for other purposes one day
                if (!m_IgnoreOtherEnemies || other.tag == "Player")
                {
                    // Ghost-tagged colliders are passed through without damage or despawn.
                    if (other.tag != "Ghost")
                    {
                        // Health is looked up on the collider's object first, then in its
                        // children.
                        Health health = other.gameObject.GetComponent<Health>();
                        if (!health)
                        {
                            health = other.gameObject.GetComponentInChildren<Health>();
                        }

                        if (health)
                        {
                            if (health is PlayerHealth)
                            {
                                health.ChangeHealth(-m_Damage, m_Direction, m_FirerSprite);
                            }
                            else
                            {
                                health.ChangeHealth(-m_Damage, m_Direction);
                            }
                        }
                        if (despawnProjectile == true)
                        {
                            Despawn(other.gameObject);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Objects already damaged by this shot. Explode skips them, and Reset clears the list.
    /// </summary>
    List<GameObject> _thingsHit = new List<GameObject>();

    public void Despawn(GameObject thingHit)
    {
        // The directly hit object is recorded first, so the explosion does not damage it a second
        // time.
        _thingsHit.Add(thingHit);
        _despawned = true;

        // The hit effect spawns at the visual object, which can sit above the root in the
        // roguelite arc.
        Instantiate(m_Explosion, m_VisualObject.transform.position, Quaternion.identity);

        if (m_Explode)
        {
            Explode(transform.position, _chainBounces);
        }

        if (PublicVars.instance.CurrentlyActivePlayerProjectiles.Contains(this))
        {
            PublicVars.instance.CurrentlyActivePlayerProjectiles.Remove(this);
        }

        if (m_Type == ProjTypes.player)
        {
            Destroy(this.gameObject);
            return;
        }

        // Pooled bullets are deactivated rather than destroyed, and Fire or AddForce make them
        // ready again.
        PublicVars.instance.ProjPool.AddProj(m_Type, this);
        this.gameObject.SetActive(false);
    }


    /// <summary>
    /// Damages each EnemyHealth in m_ExplosionRadius once per shot, pushing it away from the
    /// bullet. Shield-tagged colliders are exempt from the already-hit check.
    /// </summary>
    public void Explode(Vector2 pos, int bouncesLeft)
    {
        Collider2D[] thingsInExplosionRadius = Physics2D.OverlapCircleAll(pos, m_ExplosionRadius);

        if (thingsInExplosionRadius.Length > 0)
        {
            foreach (Collider2D c in thingsInExplosionRadius)
            {
                // Marking each hit enemy keeps chained explosions from hitting it again. The
                // recursion depth is bounded by bouncesLeft.
                if (!_thingsHit.Contains(c.gameObject) || c.tag == "EnemyShield")
                {
                    if (c.gameObject.GetComponent<EnemyHealth>())
                    {
                        _thingsHit.Add(c.gameObject);
                        c.gameObject.GetComponent<EnemyHealth>().ChangeHealth(-m_Damage, (c.transform.position - transform.position));

                        // Chaining explodes again at each newly hit enemy with one bounce fewer.
                        // With _chainBounces 2: hit A gives an explosion at A with 1, hit B gives
                        // one at B with 0, and hitting C there unlocks MaxChain.
                        if (_chainExplosion)
                        {
                            if (bouncesLeft > 0)
                            {
                                Explode(c.transform.position, bouncesLeft - 1);
                            }
                            else
                            {
                                GameManager.instance.AchievementManager.UnlockAchievement(Achievement.MaxChain);
                            }
                        }
                    }
                }
            }
        }
    }

    //<SelfDespawn>
    /// <summary>
    /// 
    /// For making a projectile despawn itself without damaging anything
    /// <list type="alphabetical">
    /// <listheader>
    /// <term>Current Callers</term>
    /// <description>Description</description>
    /// </listheader>
    /// <item>
    /// <term>PlayerHealth.ChangeHealth()</term>
    /// <description>Clearing player bullets on taking damage</description>
    /// </item>
    /// </list>
    /// </summary>
    public void Despawn()
    {
        // Unlike Despawn(GameObject), this triggers no area explosion and records no hit object.
        _despawned = true;

        Instantiate(m_Explosion, m_VisualObject.transform.position, Quaternion.identity);

        //Essentially checking if this is a player bullet
        if (PublicVars.instance.CurrentlyActivePlayerProjectiles.Contains(this))
        {
            PublicVars.instance.CurrentlyActivePlayerProjectiles.Remove(this);
        }

        //Checked to see if this is not a pooled projectile
        if (m_Type == ProjTypes.player)
        {
            Destroy(this.gameObject);
            return;
        }

        //Make disappear and add to the pool
        PublicVars.instance.ProjPool.AddProj(m_Type, this);
        this.gameObject.SetActive(false);
    }
    //</SelfDespawn>

    public void AddForce(Vector2 direction)
    {
        // The same vector sets both the knockback and the velocity; its length becomes the speed.
        m_Direction = direction;

        _direction = direction;
        _speed = direction.magnitude;

        //This is EXTREMELY roundabout because of a bug in unity (or a lack of features)
        //Rotations for 2D are only done in Z direction, so to rotate it correctly, we must think which
        //direction one is more off from and then rotate in towards other to face in that direction
        //Intuitively, this is always Y off from X, since the direction must be pointing towards X, apart form rounding errors.
        //a rotation in Z positive is towards X from Y, rotation into Z negative is away from X, towards Y
        float angle = Mathf.Atan2(direction.y, direction.x) / 3.14159f * 180;
        // Negative angles are shifted into 0 to 360; this gives the same rotation.
        if (angle < 0)
        {
            angle += 360;
        }
        m_VisualObject.transform.rotation = Quaternion.Euler(0, 0, angle);

        // Roguelite player bullets start their visual at m_Height and record the squared range
        // that FixedUpdate counts down.
        if (m_PlayerBullet)
        {
            if (Settings.Roguelite)
            {
                _startPos = transform.position;
                float distance = RogueliteValues.instance.BulletDistance;
                _sqrTravelDistance = distance * distance;
                m_VisualObject.transform.localPosition = Vector3.up * m_Height;
            }
        }
        // Reset also sets _lastFramePos here, so the first fallback cast starts at the spawn
        // position.
        Reset();
    }
    /// <summary>
    /// Must run before Fire, which uses the trail and player references set here. Also stores the
    /// visual's starting local offset.
    /// </summary>
    public void Init()
    {
        tr = GetComponentInChildren<TrailRenderer>();
        m_VisualPosition = m_VisualObject.transform.localPosition;
        m_Player = PublicVars.instance.Player;
    }

    public void Fire(Sprite sprite)
    {
        // Clearing removes the trail a pooled bullet left at its previous position.
        tr.Clear();

        m_FirerSprite = sprite;

        // Aimed types rotate toward the player. Other types fire along their current rotation.
        if (m_Type == ProjTypes.selfAimReg || m_Type == ProjTypes.selfAimHeat || m_Type == ProjTypes.selfHomingReg)
        {
            float angle = Mathf.Atan2(m_Player.transform.position.y - transform.position.y, m_Player.transform.position.x - transform.position.x) * 180 / 3.14159f;
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
        }

        // Speed comes from m_Speed, unlike AddForce, which takes it from the vector length.
        _direction = transform.right * m_Speed;
        _speed = m_Speed;

        Reset();

        SetVisualPosition();
        return;
    }

    /// <summary>
    /// Restores per-shot state, so a pooled bullet starts with full turn rates, full penetrations
    /// and an empty hit list.
    /// </summary>
    void Reset()
    {
        _spawnTime = Time.time;
        _reAimed = false;
        m_TurnSpeed = _initialTurnSpeed;
        m_TurnSpeedAltered = _initialTurnSpeedAltered;
        m_PenetrateCount = _initialPenetrateCount;
        _thingsHit.Clear();
        _lastFramePos = transform.position;
        _despawned = false;
    }

    /// <summary>
    /// Adds the stored local offset as a world-space offset from the root.
    /// </summary>
    void SetVisualPosition()
    {
        m_VisualObject.transform.position = transform.position + m_VisualPosition;
    }
}
