/*
 * Keeps one object alive across scene loads that maps the saved character name to a player
 * variation set in the inspector. It also quits the application while Q and U are held together.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GlobalVars : MonoBehaviour
{
    public static GlobalVars instance;

    void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }
        if(instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }

    // Start is called before the first frame update
    void Start()
    {
        ResIndex = 2;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.Q) && Input.GetKey(KeyCode.U))
        {
            Application.Quit();
        }
    }

    private float ResIndex;

    public PlayerVariation.MainCharacters m_SelectedCharacter;

    /*Player Variations*/
    [SerializeField] private PlayerVariation m_Explodo;
    [SerializeField] private PlayerVariation m_Penny;
    [SerializeField] private PlayerVariation m_Manwell;
    [SerializeField] private PlayerVariation m_Brutine;

    public PlayerVariation GetCharacter()
    {
        // An empty or unknown name, including a missing key, falls back to Explodo.
        switch (PlayerPrefs.GetString("Character"))
        {
            case "Explodo":
                return m_Explodo;
            case "Penny":
                return m_Penny;
            case "Manwell":
                return m_Manwell;
            case "Brutine":
                return m_Brutine;
        }

        return m_Explodo;
    }
}
