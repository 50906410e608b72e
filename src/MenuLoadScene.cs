/*
 * Loads m_LevelName when LoadLevel is called, after zeroing the music's low and high cut. With a
 * loading bar assigned, it starts one asynchronous load and fills the bar from the load progress
 * each frame; without a bar, it loads synchronously.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuLoadScene : MonoBehaviour
{
    [SerializeField] private string m_LevelName;
    private bool m_LoadingLevel;
    private AsyncOperation m_LevelLoadTask;
    [SerializeField] private GameObject m_LoadingBarObject;
    [SerializeField] private Image m_LoadingBarImage;

    void Update()
    {
        if (m_LoadingLevel)
        {
            m_LoadingBarImage.fillAmount = m_LevelLoadTask.progress;
        }
    }
    
    public void LoadLevel()
    {
        //reset the music filters before leaving the scene
        if(PublicVars.instance){
            PublicVars.instance.Music.SetLowCut(0f);
            PublicVars.instance.Music.SetHighCut(0f);
        }
        
        if (m_LoadingBarObject)
        {
            // Repeated calls do not start a second asynchronous load.
            if (!m_LoadingLevel)
            {
                m_LevelLoadTask = SceneManager.LoadSceneAsync(m_LevelName);
                m_LoadingLevel = true;
                m_LoadingBarObject.SetActive(true);
            }
        }
        else
        {
            SceneManager.LoadScene(m_LevelName);
        }
    }
}
