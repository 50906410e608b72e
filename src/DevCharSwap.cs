/*
 * A development helper: number keys 1 to 4 store a character choice in PlayerPrefs under Character
 * and, when m_StartGame is set, also load the HedgeMaze0CS scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DevCharSwap : MonoBehaviour
{

    [SerializeField]
    private bool m_StartGame;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // The else-if chain handles at most one key per frame and favours the lowest number when
        // several go down together.
        if(Input.GetKeyDown(KeyCode.Alpha1))
        {
            // Stored as the enum member's name, e.g. Explodo, not as its number.
            PlayerPrefs.SetString("Character", PlayerVariation.MainCharacters.Explodo.ToString());
            if (m_StartGame)
            {
                // Loading by name needs the scene listed in the build settings.
                SceneManager.LoadScene("HedgeMaze0CS");
            }
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            PlayerPrefs.SetString("Character", PlayerVariation.MainCharacters.Penny.ToString());
            if (m_StartGame)
            {
                SceneManager.LoadScene("HedgeMaze0CS");
            }
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            PlayerPrefs.SetString("Character", PlayerVariation.MainCharacters.Manwell.ToString());
            if (m_StartGame)
            {
                SceneManager.LoadScene("HedgeMaze0CS");
            }
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            PlayerPrefs.SetString("Character", PlayerVariation.MainCharacters.Brutine.ToString());
            if (m_StartGame)
            {
                SceneManager.LoadScene("HedgeMaze0CS");
            }
        }
    }
}
