/*
 * Toggles pausing with the Pause button by showing the pause screens, setting the time scale to 0
 * and pausing the music. Select while paused loads the menu scene. Input is ignored during death
 * or once leaving has started.
 */
using UnityEngine;

public class Pause : MonoBehaviour
{
    [SerializeField] private GameObject[] _pauseScreen;
    [SerializeField] private MusicManager _music;
    private bool _paused;
    private bool _freeze;

    private void Update()
    {
        if (_freeze || GameManager.instance.m_Dead)
            return;

        if (_paused)
        {
            if (Input.GetButtonDown("Select"))
            {
                // Setting `_freeze` stops any further pause input while the menu scene loads.
                _freeze = true;
                UnityEngine.SceneManagement.SceneManager.LoadScene("EndlessMenu");
            }
            else if (Input.GetButtonDown("Pause"))
            {
                _paused = false;
                
                foreach (var thing in _pauseScreen)
                {
                    thing.SetActive(false);
                }

                Time.timeScale = 1;
                _music.Play();
            }
        }
        else if (Input.GetButtonDown("Pause"))
        {
            _paused = true;

            foreach (var thing in _pauseScreen)
            {
                thing.SetActive(true);
            }

            // A time scale of 0 halts scaled time, but `Update` still runs, so the button can
            // unpause.
            Time.timeScale = 0;
            _music.Pause();
        }
    }
}
