/*
 * Runs an endless wave mode from timers checked in Update. Regular waves are bought with a credit
 * budget that grows over time and with score, nice spawners appear on their own timer, and
 * QueueBoss adds a boss plus an immediate companion wave. m_LiveEnemies holds the expected enemy
 * count, including each spawner's Repeat, and EnemyDied, called once per kill, spawns a filler
 * near the player when that count reaches zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndlessWave : MonoBehaviour, IWaveManager
{
    [SerializeField] private float m_SpawnCredits;
    [SerializeField] private float m_SpawnCreditsIncrease;
    [SerializeField] private float m_SpawnCreditsIncreaseIncrease;
    [SerializeField] private int m_SpawnCreditBuffer;
    [SerializeField] private int m_MaxCreditPerSpawn;
    [SerializeField] private float m_SpawnCreditIncreaseInterval;
    private float m_SpawnCreditIncreaseTimer;
    [SerializeField] private ulong m_SpawnCreditScoreThreshold;

    [SerializeField] private ThingSpawner[] m_Spawners;

    [SerializeField] private ThingSpawner m_FillerSpawner;

    [SerializeField] private float m_FirstSpawnDelay;
    [SerializeField] private float m_SpawnInterval;
    [SerializeField] private float m_SpawnIntervalVariance;
    [SerializeField] private float m_ActualSpawnInterval;
    [SerializeField] private float m_TimeLastSpawned;

    [SerializeField] private GameObject[] m_BossSpawners;

    [SerializeField] private float m_FirstBossDelay;
    [SerializeField] private float m_BossInterval;
    [SerializeField] private float m_BossIntervalVariance;
    [SerializeField] private float m_BossIntervalReduction;
    private float m_ActualBossInterval;
    private float m_TimeBossLastSpawned;


    [SerializeField] private GameObject[] m_NiceSpawners;

    [SerializeField] private float m_FirstNiceDelay;
    [SerializeField] private float m_NiceInterval;
    [SerializeField] private float m_NiceIntervalVariance;
    [SerializeField] private float m_NiceIntervalReduction;
    private float m_ActualNiceInterval;
    private float m_TimeNiceLastSpawned;

    [SerializeField] private Vector2 m_BottomLeftCorner;
    [SerializeField] private Vector2 m_TopRightCorner;

    [SerializeField] private LayerMask m_BlocksSpawning;

    [SerializeField] private GameObject[] m_PossibleLevels;
    [SerializeField] private GameObject[] m_PossibleNeonLevels;

    private float m_LevelStartTime;

    [SerializeField] private int m_LiveEnemies;



    private bool _spawningBossCompanions;
    private int _totalSpawned;


    // Start is called before the first frame update
    void Start()
    {
        foreach (GameObject level in m_PossibleLevels)
        {
            level.SetActive(false);
        }

        // Until the first spawn, each interval field holds the start time plus its delay; with the
        // last-spawn times at zero, the first check passes once that delay has run.
        m_ActualSpawnInterval = Time.time + m_FirstSpawnDelay;
        m_ActualBossInterval = Time.time + m_FirstBossDelay;
        m_ActualNiceInterval = Time.time + m_FirstNiceDelay;
        m_SpawnCreditIncreaseTimer = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        if(Time.time > m_TimeLastSpawned + m_ActualSpawnInterval)
        {
            m_TimeLastSpawned = Time.time;
            // Each gap is redrawn around the base value, e.g. a base of 10 with variance 2 gives 8
            // to 12 seconds.
            m_ActualSpawnInterval = m_SpawnInterval + Random.Range(-m_SpawnIntervalVariance, m_SpawnIntervalVariance);

            SpawnEnemyList(MakeListOfEnemies());

            _spawningBossCompanions = false;
        }

        // This block only reschedules: it scales m_BossInterval by the reduction factor each time,
        // e.g. 0.9 turns 60 into 54, and spawns nothing.
        if (Time.time > m_TimeBossLastSpawned + m_ActualBossInterval)
        {
            m_TimeBossLastSpawned = Time.time;
            m_ActualBossInterval = m_BossInterval + Random.Range(0, m_BossIntervalVariance);
            m_BossInterval *= m_BossIntervalReduction;
        }

        if(Time.time > m_TimeNiceLastSpawned + m_ActualNiceInterval)
        {
            m_TimeNiceLastSpawned = Time.time;
            m_ActualNiceInterval = m_NiceInterval + Random.Range(0, m_NiceIntervalVariance);

            m_NiceInterval *= m_NiceIntervalReduction;
            SpawnEnemy(m_NiceSpawners[Random.Range(0, m_NiceSpawners.Length)], false);
        }

        bool scoreChange = PublicVars.instance.Score.Score > m_SpawnCreditScoreThreshold;
        if(Time.time > m_SpawnCreditIncreaseTimer + m_SpawnCreditIncreaseInterval || scoreChange)
        {
            m_SpawnCreditIncreaseTimer = Time.time;

            // Integer maths divides before multiplying, so a threshold of 1000 becomes 200 and
            // then 1400. Any threshold under 5 drops to 0, after which every frame with a positive
            // score qualifies.
            m_SpawnCreditScoreThreshold = m_SpawnCreditScoreThreshold / 5 * 7;
            if(Random.value < 0.4f)
            {
                m_MaxCreditPerSpawn++;
            }
            m_SpawnCredits += m_SpawnCreditsIncrease;

            // Only frames where the score passed the threshold also raise the per-step credit
            // increase.
            if (scoreChange)
            {
                m_SpawnCreditsIncrease += m_SpawnCreditsIncreaseIncrease;
            }
        }
    }

    /// <summary>
    /// Both calls run after the same delay. InstaSpawnWave makes the regular wave check pass and
    /// sets companion mode for that wave, and SpawnBoss places one random boss.
    /// </summary>
    public void QueueBoss(float time = 5f)
    {
        Invoke("InstaSpawnWave", time);
        Invoke("SpawnBoss", time);
    }

    public void InstaSpawnWave()
    {
        m_TimeLastSpawned = (Time.time - m_ActualSpawnInterval);
        _spawningBossCompanions = true;
    }

    public void SpawnBoss()
    {
        SpawnEnemy(m_BossSpawners[Random.Range(0, m_BossSpawners.Length)], true);
    }

    /// <summary>
    /// Every call bumps _totalSpawned, including skipped calls and retries; outside companion mode,
    /// Intro skips calls whose count is even and CoolOff skips every third. A blocked spot is
    /// retried recursively at a new random point until a 1x1 box there is clear.
    /// </summary>
    private void SpawnEnemy(GameObject enemy, bool boss)
    {
        _totalSpawned++;

        //Don't let them mess around in the peaceful Intro
        if (MusicManager.Section == MusicManager.MusicSection.Intro && _totalSpawned % 2 == 0 && !_spawningBossCompanions) return;

        if (MusicManager.Section == MusicManager.MusicSection.CoolOff && _totalSpawned % 3 == 0 && !_spawningBossCompanions) return;

        Vector2 pos = new Vector2(Random.Range(m_BottomLeftCorner.x, m_TopRightCorner.x), Random.Range(m_BottomLeftCorner.y, m_TopRightCorner.y));

        if (Physics2D.OverlapBox(pos, Vector2.one, 0, m_BlocksSpawning))
        {
            SpawnEnemy(enemy, boss);
            return;
        }

        var obj = Instantiate(enemy, pos, Quaternion.identity);

        if (_spawningBossCompanions) obj.GetComponent<ThingSpawner>().DoNotRandomise();

        m_LiveEnemies++;
    }

    private void SpawnEnemyList(List<GameObject> enemies)
    {
        foreach (GameObject enemy in enemies)
        {
            int live = m_LiveEnemies;
            SpawnEnemy(enemy, false);
            // A spawner the music section skipped takes back the repeats counted for it.
            if (m_LiveEnemies == live) m_LiveEnemies -= enemy.GetComponent<ThingSpawner>().Repeat;
        }
    }

    /// <summary>
    /// Draws random spawners until spending reaches the credit floor minus the buffer; a pick is
    /// kept only if its cost is within the per-spawn cap and the total stays within the floor. E.g.
    /// 10.7 credits with a buffer of 2 keeps picking while under 8 and never exceeds 10; the
    /// five-second real-time limit ends the loop when nothing fits.
    /// </summary>
    private List<GameObject> MakeListOfEnemies()
    {
        int tempCreditCounter = 0;
        List<GameObject> tempSpawnEnemies = new List<GameObject>();
        float giveUp = Time.realtimeSinceStartup;
        while(tempCreditCounter < Mathf.FloorToInt(m_SpawnCredits) - m_SpawnCreditBuffer && Time.realtimeSinceStartup < giveUp + 5)
        {
            int index = Random.Range(0, m_Spawners.Length);
            if (m_Spawners[index].SpawnCredits <= m_MaxCreditPerSpawn &&
                tempCreditCounter + m_Spawners[index].SpawnCredits <= Mathf.FloorToInt(m_SpawnCredits))
            {
                tempCreditCounter += m_Spawners[index].SpawnCredits;
                tempSpawnEnemies.Add(m_Spawners[index].gameObject);
                // Repeats are counted as live here, before spawning, and SpawnEnemyList takes them
                // back if the spawn is skipped.
                m_LiveEnemies += m_Spawners[index].Repeat;
            }
        }
        return tempSpawnEnemies;
    }

    public void EnemyDied()
    {
        m_LiveEnemies--;
        // A filler appears only on the exact step down to zero.
        if(m_LiveEnemies == 0)
        {
            SpawnFillerEnemy();
        }
    }

    private void SpawnFillerEnemy()
    {
        // Fillers land within 5 units of the player on each axis, retrying recursively while the
        // spot is blocked.
        Vector2 pos = PublicVars.instance.Player.position;
        pos += new Vector2(Random.Range(-5f, 5f), Random.Range(-5f, 5f));

        if (Physics2D.OverlapBox(pos, Vector2.one, 0, m_BlocksSpawning))
        {
            SpawnFillerEnemy();
            return;
        }

        Instantiate(m_FillerSpawner, pos, Quaternion.identity);
        m_LiveEnemies++;
    }
}
