/*
 * Tracks hit points for a damageable object and produces its death effects. `ChangeHealth` applies
 * a change, clamps it to the maximum, spawns a hurt effect, and calls `Die` only on the hit that
 * crosses from positive to zero or below. `ActualDeath` then spawns blood splatters kept clear of
 * walls, plus death objects, a random drop and a set of linked upgrades. It also spawns a corpse
 * unless the `corpse` preference is 1, updates the shared enemy counter, and destroys the object.
 * Subclasses can hook `HealthChanged` and override `Die`.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class Health : MonoBehaviour
{
    [SerializeField] protected float m_MaxHealth;

    [SerializeField] protected float m_CurrentHealth;

    [SerializeField] GameObject m_HurtSpawn;

    [SerializeField] private int m_ScoreWorth;

    [SerializeField] protected float m_MultiplierWorth; //so that bosses can return half a multiplier point for example

    [SerializeField] int m_MinSplatters;
    [SerializeField] int m_MaxSplatters;
    [SerializeField] LayerMask m_Walls;
    [SerializeField] GameObject[] m_DeathSpawns;
    [SerializeField] private GameObject[] m_DeathSpawnSingular;
    [SerializeField] private GameObject[] m_DeathSpawnRandomSingular;
    [SerializeField] private GameObject[] _spawnXFromY;
    [SerializeField] private int _randomXToSpawn;
    [SerializeField] GameObject[] m_PossibleBloodSplatters;
    [SerializeField] GameObject m_Corpse;

    [SerializeField] private bool m_CountsTowardsEnemyCounter;

    // Start is called before the first frame update
    protected virtual void Start()
    {
        // Health starts full regardless of the serialized current value. Counted enemies register
        // here and unregister in `ActualDeath`.
        m_CurrentHealth = m_MaxHealth;

        if (m_CountsTowardsEnemyCounter && EnemyCounter.instance)
        {
            EnemyCounter.instance.AddEnemy();
        }
    }

    /// <summary>
    /// Negative differences damage and positive ones heal. `HealthChanged` runs before clamping, so
    /// an override can see a value above the maximum.
    /// </summary>
    public virtual void ChangeHealth(float difference, Vector2 damageDirection)
    {
        m_CurrentHealth += difference;
        HealthChanged();

        if (m_CurrentHealth > m_MaxHealth)
            m_CurrentHealth = m_MaxHealth;

        // Subtracting `difference` recovers the previous health, so death fires once. For example,
        // 3 health with -5 gives -2, and the previous 3 > 0 triggers `Die`. A later -1 hit has a
        // previous value of -2, so it does not trigger again.
        if (m_CurrentHealth <= 0 && m_CurrentHealth - difference > 0)
        {
            Die(damageDirection, 1);
        }

        // The hurt effect spawns even on the killing hit. The object still exists until Unity
        // processes the deferred `Destroy` at the end of the frame.
        OnHurt(damageDirection);
    }
    public virtual void ChangeHealth(float difference, Vector2 damageDirection, Sprite attackerSprite)
    {
    }

    public void ChangeHealth(float difference, Vector2 damageDirection, int multiplier)
    {
        m_CurrentHealth += difference;
        HealthChanged();

        if (m_CurrentHealth > m_MaxHealth)
            m_CurrentHealth = m_MaxHealth;

        if (m_CurrentHealth <= 0 && m_CurrentHealth - difference > 0)
        {
            Die(damageDirection, multiplier);
        }

        OnHurt(damageDirection);
    }

    public void ChangeHealtho(float difference, Vector2 damageDirection, int multiplier)
    {
        m_CurrentHealth += difference;
        HealthChanged();

        if (m_CurrentHealth > m_MaxHealth)
            m_CurrentHealth = m_MaxHealth;
        if (m_CurrentHealth <= 0 && m_CurrentHealth - difference > 0)
        {
            Die(damageDirection, multiplier);
        }

        OnHurt(damageDirection);
    }

    private void OnHurt(Vector2 damageDirection)
    {
        // `Atan2` gives the direction's angle from the x axis. Subtracting 90 makes the spawned
        // object's local up point along the damage direction.
        float rot_z = Mathf.Atan2(damageDirection.y, damageDirection.x) * Mathf.Rad2Deg;
        GameObject g = Instantiate(m_HurtSpawn, transform.position, Quaternion.Euler(0f, 0f, rot_z - 90));
        g.transform.parent = transform.parent;
    }

    protected virtual void HealthChanged()
    {

    }

    protected void ActualDeath(Vector2 damageDirection, int multiplier)
    {
        float rot_z = Mathf.Atan2(damageDirection.y, damageDirection.x) * Mathf.Rad2Deg;
        // The integer `Random.Range` excludes its maximum, so the +1 makes `m_MaxSplatters`
        // reachable.
        int splatters = Random.Range(m_MinSplatters, m_MaxSplatters + 1);
        int success = 0;
        for (int i = 0; i < multiplier; i++)
        {
            //Splatters on walls
            for (int v = 0; v < splatters; v++)
            {
                float dist = Random.Range(0, 2.0f);
                // A splatter is placed up to 2 units along the hit direction only if no wall lies
                // in between. It is also skipped if a 0.5 box around its end point overlaps a
                // wall.
                if (!Physics2D.Raycast(transform.position, damageDirection, dist, m_Walls))
                {
                    Vector3 endpos = transform.position + ((Vector3)damageDirection.normalized * dist);

                    if (Physics2D.OverlapBox(endpos, Vector2.one * 0.5f, 0, m_Walls) != null)
                    {
                        continue;
                    }
                    GameObject g = Instantiate(m_PossibleBloodSplatters[Random.Range(0, m_PossibleBloodSplatters.Length)], endpos, Quaternion.Euler(0f, 0f, rot_z - 90));
                    g.transform.parent = transform.parent;
                    success++;
                }
            }
            // `success` counts over all multiplier passes. The centre fallback splatter therefore
            // appears only while no splatter has been placed yet.
            if (success == 0 && m_PossibleBloodSplatters.Length > 0)
            {
                GameObject g = Instantiate(m_PossibleBloodSplatters[Random.Range(0, m_PossibleBloodSplatters.Length)], transform.position, Quaternion.Euler(0f, 0f, rot_z - 90));
                g.transform.parent = transform.parent;
            }

            //Death Sprites
            foreach (var g in m_DeathSpawns)
            {
                GameObject p = Instantiate(g, transform.position + (Vector3.down * 0.5f), Quaternion.Euler(0f, 0f, rot_z - 90));
                p.transform.parent = transform.parent;
            }
        }

        foreach (var g in m_DeathSpawnSingular)
        {
            GameObject p = Instantiate(g, transform.position + (Vector3.down * 0.5f), Quaternion.Euler(0f, 0f, rot_z - 90));
            p.transform.parent = transform.parent;
        }
        if (m_DeathSpawnRandomSingular.Length > 0)
        {
            Instantiate(m_DeathSpawnRandomSingular[Random.Range(0, m_DeathSpawnRandomSingular.Length)], transform.position + (Vector3.down * 0.25f), Quaternion.identity);
        }

        if (_randomXToSpawn > 0)
        {
            List<GameObject> whatUpgradesToSpawn = new List<GameObject>();
            List<GameObject> possibleUpgradesToSpawn = _spawnXFromY.ToList();
            // Each pick is removed from the pool, so the chosen upgrades are all different entries
            // of `_spawnXFromY`.
            for (int i = 0; i < _randomXToSpawn; i++)
            {
                int randomToAdd = Random.Range(0, possibleUpgradesToSpawn.Count);
                whatUpgradesToSpawn.Add(possibleUpgradesToSpawn[randomToAdd]);
                possibleUpgradesToSpawn.RemoveAt(randomToAdd);
            }

            List<Upgrade> upgrades = new List<Upgrade>();
            foreach (var u in whatUpgradesToSpawn)
            {
                GameObject p = Instantiate(u, transform.position + (Vector3.down * 0.25f), Quaternion.identity);
                Upgrade upgrade = p.GetComponent<Upgrade>();
                if (upgrade)
                {
                    upgrades.Add(upgrade);
                }
            }

            // Every spawned upgrade receives the full list of the upgrades spawned alongside it.
            foreach (var upgrade in upgrades)
            {
                upgrade.RegisterUpgrades(upgrades);
            }
        }

        //Corpse
        if (PlayerPrefs.GetInt("corpse") != 1)
        {
            // `PlayerPrefs.GetInt` returns 0 for a missing key, so corpses spawn unless the
            // preference is explicitly 1.
            GameObject c = Instantiate(m_Corpse, transform.position + (Vector3.down * 0.25f), Quaternion.identity);
            c.transform.parent = transform.parent;
        }

        if (m_CountsTowardsEnemyCounter && EnemyCounter.instance)
        {
            EnemyCounter.instance.RemoveEnemy();
        }

        Destroy(gameObject);
    }

    protected virtual void Die(Vector2 damageDirection, int multiplier)
    {
        ActualDeath(damageDirection, multiplier);
    }

    public virtual void Die(Vector2 damageDirection, int multiplier, bool reset)
    {
        ActualDeath(damageDirection, multiplier);
    }
}
