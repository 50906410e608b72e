/*
 * Holds game-wide configuration: static mode, control type and build channel, plus editor-set
 * tuning values, confirm-button sprites and resolution state on a singleton instance. Awake keeps
 * the first instance and destroys the GameObject of any later duplicate. Update switches the
 * static control type while a select button is held, and GetConfirmSprite picks the sprite that
 * matches it. Resolution changes go through ApplyTempResolution, which copies the pending temp
 * values, saves them under RES_X and RES_Y, and applies them.
 */
using UnityEngine;

public class Settings : MonoBehaviour
{
    #region definitions

    public static Settings instance;

    public string ButtonSuffix = "XBOX";
    public string AxisSuffix = "XBOX";

    public static GameMode Mode;
    public static ControlType CurrentControlType = ControlType.XBOX;
    public static DistributionChannel BuildChannel = DistributionChannel.Steam;

    public enum DistributionChannel
    {
        Direct,
        Steam
    }

    public bool Debug;

    public bool HardMode;

    public string InputSuffix;

    public Sprite PressSprite;
    public Sprite XboxConfirmUI;
    public Sprite KeyboardConfirmUI;
    public Sprite PS4ConfirmUI;

    public float JumpCoinRespawn;

    public float EnemyRespawn;

    public float SnowBuildUpRate;

    public float StickySnowRespawn;

    public float BrakingPlatformDelay;
    public float BrakingPlatformRespawnDelay;

    public int tempResX;
    public int tempResY;

    public int currentResX;
    public int currentResY;

    public const string RES_X = "res_x";
    public const string RES_Y = "res_y";

    public int tempSaveSlot;


    #endregion

    #region getters

    public static bool Endless
    {
        get { return Mode == GameMode.ENDLESS; }
    }

    public static bool Roguelite
    {
        get { return Mode == GameMode.ROGUELITE; }
    }

    #endregion
	// Use this for initialization
	void Awake () {
        if (instance == null)
        {
            instance = this;
        }
        // This runs after the assignment above, so the first instance passes and any later one
        // destroys its own GameObject.
        if (instance != this)
        {
            Destroy(gameObject);
        }
        
    }

    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
        // Both checks run every frame; if both buttons are held, keyboard wins because it is set
        // last.
        if (Input.GetButton("SelectXbox"))
        {
            CurrentControlType = ControlType.XBOX;
        }
        if (Input.GetButton("SelectKeyboard"))
        {
            CurrentControlType = ControlType.KEYBOARD;
        }
    }

    public void ApplyTempResolution()
    {
        currentResX = tempResX;
        currentResY = tempResY;
        PlayerPrefs.SetInt(RES_X, currentResX);
        PlayerPrefs.SetInt(RES_Y, currentResY);

        ApplyRes();
    }

    void ApplyRes()
    {
        // The pairs 1x1 and 1441x961 both select 1440x960 as a full-screen window; any other pair
        // is applied as a windowed resolution.
        if(currentResX == 1 && currentResY == 1)
        {
            Screen.SetResolution(1440, 960, FullScreenMode.FullScreenWindow);
        }
        else if (currentResX == 1441 && currentResY == 961)
        {
            Screen.SetResolution(1440, 960, FullScreenMode.FullScreenWindow);
        }
        else
        {
            Screen.SetResolution(currentResX, currentResY, FullScreenMode.Windowed);
        }
    }

    public Sprite GetConfirmSprite()
    {
        switch (CurrentControlType)
        {
            case ControlType.XBOX:
                return XboxConfirmUI;
            case ControlType.KEYBOARD:
                return KeyboardConfirmUI;
            case ControlType.PS4:
                return PS4ConfirmUI;
            default:
                // A control type with no matching case throws instead of returning a sprite.
                throw new System.ArgumentOutOfRangeException();
        }
    }
}
