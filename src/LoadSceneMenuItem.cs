/*
 * On selection, shows LOADING in the label and switches to _sceneName without running the base
 * menu action.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneMenuItem : MenuItem
{
    [SerializeField]
    private string _sceneName;

    public override void PerformAction()
    {
        _text.text = "LOADING";
        SceneManager.LoadScene(_sceneName);
    }
}
