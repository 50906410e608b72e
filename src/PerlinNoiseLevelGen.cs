/*
 * Builds a cave-like tilemap from Perlin noise and retries until the open area around the centre
 * is usable. GenerateLevel clears the maps, and GenerateGrid fills m_BoolGrid, where true means
 * solid. SetTiles paints the solid cells and flood fills from the centre to find the reachable
 * floor, then checks it. It then empties the reachable floor, adds shadow tiles, swaps in the
 * final tile and applies the cutout map. A failed check calls GenerateLevel again unless a fixed
 * seed is in use, within ten seconds of the request. After success it optionally places props,
 * queues the next generator and initializes SeaManager.
 */
using System;
using UnityEngine;
using UnityEngine.Tilemaps;


public class PerlinNoiseLevelGen : MonoBehaviour
{
    /// <summary>
    /// Set from the inspector or by Generate to start a build on the next Update.
    /// </summary>
    [SerializeField] bool m_Generate;
    [SerializeField] bool m_FillHoles;
    [SerializeField] PerlinNoiseLevelGen m_NextMapToGenerate;
    [SerializeField] FillMapWithProps m_Props;


    [SerializeField] private int m_Width, m_Height, m_BorderX, m_BorderY;
    private bool[,] m_BoolGrid;
    [SerializeField] private Vector2Int m_BottomRightCorner;

    /// <summary>
    /// Chooses how a noise value becomes solid: above or below m_Threshold, or between or outside
    /// the two thresholds.
    /// </summary>
    enum ThresholdTypes
    {
        above,
        below,
        between,
        outside,
    }
    [SerializeField] private ThresholdTypes m_ThresholdType;
    [SerializeField] private float m_Threshold, m_Threshold2, m_ScaleX, m_ScaleY;

    [SerializeField] private bool m_UseSeed;
    [Range(0f, 9999999f)]
    [SerializeField] private int m_Seed;
    private float m_ActualSeed;
    private float m_OriginX, m_OriginY;

    [SerializeField] private int m_MinimumFloorArea;

    [SerializeField] private Tilemap m_Map, m_MapCutout, m_MapWallSide;
    [SerializeField] private TileBase m_TempTile, m_FinalTile, m_ShadowTile, m_FloodTile;



    private float m_DebugLevelGenTime, m_FullLevelGenTime;

    void Start()
    {
        // Sorts the thresholds so that between and outside work whatever order they were entered
        // in. Above and below use only m_Threshold, so theirs is left alone.
        if ((m_ThresholdType == ThresholdTypes.between || m_ThresholdType == ThresholdTypes.outside) && m_Threshold > m_Threshold2)
        {
            float tempThreshold = m_Threshold;
            m_Threshold = m_Threshold2;
            m_Threshold2 = tempThreshold;
        }
    }

    void Update()
    {
        // m_FullLevelGenTime is stamped here rather than in GenerateLevel, so the ten-second limit
        // in SetTiles covers every retry of one request.
        if (Input.GetKeyDown(KeyCode.G) || m_Generate)
        {
            m_Generate = false;
            m_FullLevelGenTime = Time.realtimeSinceStartup;
            GenerateLevel();
        }

    }

    private void GenerateLevel()
    {
        m_DebugLevelGenTime = Time.realtimeSinceStartup;
        print(".");
        print("Started Generating Level");
        m_Map.ClearAllTiles();
        m_MapWallSide.ClearAllTiles();

        GenerateGrid();
        SetTiles();
    }

    private void GenerateGrid()
    {
        // Every cell starts solid, and the border cells that the noise loop skips stay solid.
        m_BoolGrid = new bool[m_Width, m_Height];

        for (int x = 0; x < m_Width; x++)
        {
            for (int y = 0; y < m_Height; y++)
            {
                m_BoolGrid[x, y] = true;
            }
        }

        // Example: seed 1234567 gives origin 1234.567 on both axes, which shifts the sample window
        // so each seed reads a different part of the noise. The seed actually used is written back
        // to m_Seed.
        m_ActualSeed = m_UseSeed ? m_Seed : Mathf.Round(UnityEngine.Random.Range(0f, 9999999f));
        m_Seed = (int)m_ActualSeed;
        m_OriginX = m_ActualSeed / 1000;
        m_OriginY = m_ActualSeed / 1000;

        for (int x = m_BorderX; x < m_Width - m_BorderX; x++)
        {
            for (int y = m_BorderY; y < m_Height - m_BorderY; y++)
            {
                switch (m_ThresholdType)
                {
                    case ThresholdTypes.above:
                        // Noise is sampled at the origin plus scale times the cell index, so
                        // smaller scales give larger, smoother shapes.
                        m_BoolGrid[x, y] = Mathf.PerlinNoise(m_OriginX + m_ScaleX * x, m_OriginY + m_ScaleY * y) > m_Threshold;
                        break;
                    case ThresholdTypes.below:
                        m_BoolGrid[x, y] = Mathf.PerlinNoise(m_OriginX + m_ScaleX * x, m_OriginY + m_ScaleY * y) < m_Threshold;
                        break;
                    case ThresholdTypes.outside:
                        // Relies on Start having ordered the thresholds so that m_Threshold is the
                        // lower one.
                        m_BoolGrid[x, y] = Mathf.PerlinNoise(m_OriginX + m_ScaleX * x, m_OriginY + m_ScaleY * y) > m_Threshold2 || Mathf.PerlinNoise(m_OriginX + m_ScaleX * x, m_OriginY + m_ScaleY * y) < m_Threshold;
                        break;
                    case ThresholdTypes.between:
                        m_BoolGrid[x, y] = Mathf.PerlinNoise(m_OriginX + m_ScaleX * x, m_OriginY + m_ScaleY * y) > m_Threshold && Mathf.PerlinNoise(m_OriginX + m_ScaleX * x, m_OriginY + m_ScaleY * y) < m_Threshold2;
                        break;
                    default:
                        break;
                }
            }
        }
    }

    private void SetTiles()
    {
        // Bounds the retry recursion: once ten seconds have passed since the request, generation
        // gives up.
        if (Time.realtimeSinceStartup - m_FullLevelGenTime > 10f)
        {
            print("Took too long to generate level");
            return;
        }

        // The flood fill starts at the centre, so a solid centre cell leaves no floor to reach. A
        // random seed is rerolled, and a fixed seed is reported as an error.
        if (m_BoolGrid[m_Width / 2, m_Height / 2])
        {
            print("Failed due to middle tile mismatch at: " + (Time.realtimeSinceStartup - m_DebugLevelGenTime));
            if (!m_UseSeed)
            {
                GenerateLevel();
                return;
            }
            else
            {
                Debug.LogError("Seed does not have a space in the middle with these settings!");
                return;
            }
        }

        for (int x = 0; x < m_Width; x++)
        {
            for (int y = 0; y < m_Height; y++)
            {
                if (m_BoolGrid[x, y])
                {
                    // m_BottomRightCorner offsets grid indices into tilemap cells, and the same
                    // offset is used for every read and write below.
                    m_Map.SetTile(new Vector3Int(x + m_BottomRightCorner.x, y + m_BottomRightCorner.y, 0), m_TempTile);
                }
            }
        }

        print("Finished setting temp tiles at: " + (Time.realtimeSinceStartup - m_DebugLevelGenTime));

        // FloodFill paints the empty region connected to the centre with m_FloodTile. Those cells
        // are the reachable floor counted next.
        m_Map.FloodFill(new Vector3Int(m_Width / 2 + m_BottomRightCorner.x, m_Height / 2 + m_BottomRightCorner.y, 0), m_FloodTile);

        print("Finished flood filling at: " + (Time.realtimeSinceStartup - m_DebugLevelGenTime));

        int floorArea = 0;
        for (int x = 0; x < m_Width; x++)
        {
            for (int y = 0; y < m_Height; y++)
            {
                if (m_Map.GetTile(new Vector3Int(x + m_BottomRightCorner.x, y + m_BottomRightCorner.y, 0)) == m_FloodTile)
                {
                    floorArea++;
                }
            }
        }
        print("Finished count floor area at: " + (Time.realtimeSinceStartup - m_DebugLevelGenTime));

        // Fails only when the floor is below both limits. Example: a 100 by 100 grid with a
        // minimum of 3000 accepts 2600 floor cells, because 2600 is not below 10000 / 4 = 2500.
        if (floorArea < m_MinimumFloorArea && floorArea < m_Width * m_Height / 4)
        {
            print("Failed due to insufficient floor area at: " + (Time.realtimeSinceStartup - m_DebugLevelGenTime));
            if (!m_UseSeed)
            {
                GenerateLevel();
                return;
            }
            else
            {
                Debug.LogError("Seed does not contain enough floor area with these settings!");
                return;
            }
        }

        if (m_FillHoles)
        {
            for (int x = 0; x < m_Width; x++)
            {
                for (int y = 0; y < m_Height; y++)
                {
                    // Any cell still empty after the centre fill is a pocket cut off from it, and
                    // filling it with m_TempTile makes it solid.
                    if (!m_Map.HasTile(new Vector3Int(x + m_BottomRightCorner.x, y + m_BottomRightCorner.y, 0)))
                    {
                        m_Map.FloodFill(new Vector3Int(x + m_BottomRightCorner.x, y + m_BottomRightCorner.y, 0), m_TempTile);
                    }
                }
            }
        }
        print("Finished filling left over holes at: " + (Time.realtimeSinceStartup - m_DebugLevelGenTime));

        for (int x = 0; x < m_Width; x++)
        {

            // The top row is left out because each cell reads the one above it.
            for (int y = 0; y < m_Height - 1; y++)
            {
                if (m_Map.GetTile(new Vector3Int(x + m_BottomRightCorner.x, y + m_BottomRightCorner.y, 0)) == m_FloodTile)
                {
                    // Reachable floor with a solid cell directly above gets a shadow on the
                    // wall-side map. The flood tile is then cleared so the floor is left empty.
                    if (m_ShadowTile && m_Map.GetTile(new Vector3Int(x + m_BottomRightCorner.x, y + m_BottomRightCorner.y + 1, 0)) == m_TempTile)
                    {
                        m_MapWallSide.SetTile(new Vector3Int(x + m_BottomRightCorner.x, y + m_BottomRightCorner.y, 0), m_ShadowTile);
                    }
                    m_Map.SetTile(new Vector3Int(x + m_BottomRightCorner.x, y + m_BottomRightCorner.y, 0), null);
                }
                else if (m_ShadowTile)
                {
                    // Solid cells also get the shadow tile on the wall-side map.
                    m_MapWallSide.SetTile(new Vector3Int(x + m_BottomRightCorner.x, y + m_BottomRightCorner.y, 0), m_ShadowTile);
                }
            }
        }

        print("Finished deleting flood tiles at: " + (Time.realtimeSinceStartup - m_DebugLevelGenTime));

        print("Final version completed at: " + (Time.realtimeSinceStartup - m_DebugLevelGenTime));

        // Every temporary solid tile becomes the final tile in one call.
        m_Map.SwapTile(m_TempTile, m_FinalTile);

        print("Full level creation took: " + (Time.realtimeSinceStartup - m_FullLevelGenTime));

        // Any cell that has a tile in the cutout map is cleared from the main map, and the cutout
        // object is active only while it is being read.
        if (m_MapCutout)
        {
            m_MapCutout.gameObject.SetActive(true);
            for (int x = 0; x < m_Width; x++)
            {
                for (int y = 0; y < m_Height; y++)
                {
                    if (m_MapCutout.GetTile(new Vector3Int(x + m_BottomRightCorner.x, y + m_BottomRightCorner.y, 0)))
                    {
                        m_Map.SetTile(new Vector3Int(x + m_BottomRightCorner.x, y + m_BottomRightCorner.y, 0), null);
                    }
                }
            }
            m_MapCutout.gameObject.SetActive(false);
        }

        if (m_Props)
        {
            m_Props.Populate(new Vector2Int(m_Width, m_Height), m_Map);
        }


        // Chains generation, so the next generator builds on its own next Update.
        if (m_NextMapToGenerate)
        {
            m_NextMapToGenerate.Generate();
        }

        SeaManager.instance.Initialize();
    }

    public void Generate()
    {
        m_Generate = true;
    }
}
