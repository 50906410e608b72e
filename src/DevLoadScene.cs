/*
 * Loads the scene named in m_LevelName when the Positive input button is pressed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class DevLoadScene : MonoBehaviour
{
    [SerializeField]
    private string m_LevelName;
    void Update()
    {
        if(Input.GetButtonDown("Positive"))
        {
            SceneManager.LoadScene(m_LevelName);
        }
    }

}
