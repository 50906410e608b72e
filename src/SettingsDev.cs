/*
 * Copies the game mode chosen in the inspector into the static Settings.Mode when the scene
 * starts.
 */
using UnityEngine;

public class SettingsDev : MonoBehaviour
{
    #region definitions

    [SerializeField]
    private GameMode _gameMode;

    #endregion

    #region base overrides

    void Start ()
    {
        Settings.Mode = _gameMode;
    }

    #endregion
}
