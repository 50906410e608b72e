/*
 * Fills the level results screen from LevelManager.instance.CurrentLevel on Start: the title and
 * the icon reflect whether the level was completed, and the score, the formatted time and the
 * level number are shown. When the "Positive" button is pressed, a completed level moves on to
 * LoadCutscene and a failed one calls LoadLevel.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatScene : MonoBehaviour
{
    #region definitions

    [SerializeField]
    private Text m_TitleText;
    [SerializeField]
    private Text m_ScoreText;
    [SerializeField]
    private Text m_TimeText;
    [SerializeField]
    private Text m_SceneNumberText;
    [SerializeField]
    private GameObject m_CompletedIcon;
    [SerializeField]
    private string m_CompletedString, m_FailedString;

    #endregion

    #region base overrides

    void Start () {
        // Set the data
        m_TitleText.text = LevelManager.instance.CurrentLevel.Completed ? m_CompletedString : m_FailedString;
        m_ScoreText.text = LevelManager.instance.CurrentLevel.Score.ToString();
        m_TimeText.text = Utils.GetFormattedTimeString(LevelManager.instance.CurrentLevel.Time);

        // Other bits and pieces/
        m_CompletedIcon.SetActive(LevelManager.instance.CurrentLevel.Completed);
        // Adds 1 to the index for display, so index 0 shows "Demo Level 1".
        m_SceneNumberText.text = "Demo Level " + (LevelManager.instance.m_LevelIndex + 1);
    }
	
	void Update () {
        // Listen for key
        if(Input.GetButtonDown("Positive"))
        {
            // Then proceed to the next scene
            if(LevelManager.instance.CurrentLevel.Completed)
            {
                LevelManager.instance.LoadCutscene();
            }
            else
            {
                LevelManager.instance.LoadLevel();
            }

        }
	}
    #endregion
}
