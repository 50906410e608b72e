/*
 * Plays a typed dialogue scene: each line is revealed one character per interval with a randomly
 * pitched blip at every space, while that line's image is shown and its sound played. Update runs
 * a two-state machine in which Positive either completes the line being typed or, when idle, hides
 * the current image and starts the next line, loading level 0 after the last. Lines, sound clips
 * and images are indexed together, so both arrays need an entry for every line.
 */
using UnityEngine;
using UnityEngine.UI;


public class CutScene : MonoBehaviour
{
    private enum DialogueStates
    {
        typing,
        idling
    }
    private DialogueStates m_DialogueState;
    [SerializeField] private string[] m_DialogueLines;
    int m_DialogueIndex;
    bool m_ShouldMakeSound;
    [SerializeField] private AudioClip[] m_SoundClips;
    [SerializeField] private GameObject[] m_AccompanyingImages;

    [SerializeField] private float m_TypingInterval;
    [SerializeField] private float m_TypingTimer;
    private char[] m_CurrentLine;
    private string m_CurrentLineTyped;
    private int m_CurrentLineIndex;
    [SerializeField] private Text m_DialogueText;
    [SerializeField] private string m_NextScene;

    private AudioSource m_Audio;
    // Start is called before the first frame update
    void Start()
    {
        m_Audio = GetComponent<AudioSource>();
        StartLine();
    }

    // Update is called once per frame
    void Update()
    {
        switch (m_DialogueState)
        {
            case DialogueStates.typing:
                if(Input.GetButtonDown("Positive"))
                {
                    PrintFullLine();
                }
                else if(Time.time > m_TypingTimer + m_TypingInterval)
                {
                    PrintNextLetter();

                    // Stepping by the interval rather than jumping to Time.time keeps the typing
                    // pace even; at most one letter appears per frame.
                    m_TypingTimer += m_TypingInterval;
                }
                break;
            case DialogueStates.idling:
                if (Input.GetButtonDown("Positive"))
                {
                    m_DialogueIndex++;
                    if (m_DialogueIndex < m_DialogueLines.Length)
                    {
                        m_AccompanyingImages[m_DialogueIndex - 1].SetActive(false);
                        StartLine();
                    }
                    else
                    {
                        EndDialogue();
                    }
                }
                break;
        }
    }


    void PrintNextLetter()
    {
        // The blip plays only at spaces, so the sound follows words rather than letters.
        if (m_CurrentLine[m_CurrentLineIndex] == ' ')
        {
            m_Audio.pitch = Random.Range(0.8f, 1.2f);
            m_Audio.PlayOneShot(m_SoundClips[m_DialogueIndex]);
        }

        m_CurrentLineTyped += m_CurrentLine[m_CurrentLineIndex];
        m_CurrentLineIndex++;

        m_DialogueText.text = m_CurrentLineTyped;

        if(m_CurrentLineIndex >= m_CurrentLine.Length)
        {
            m_DialogueState = DialogueStates.idling;
        }
    }

    void PrintFullLine()
    {
        // Stored lines mark breaks as a backslash followed by n; both this and StartLine turn them
        // into real newlines, so the full text and the typed text match.
        m_DialogueText.text = m_DialogueLines[m_DialogueIndex].Replace("\\n", "\n");
        m_DialogueState = DialogueStates.idling;
    }

    void StartLine()
    {
        m_AccompanyingImages[m_DialogueIndex].SetActive(true);
        m_Audio.PlayOneShot(m_SoundClips[m_DialogueIndex]);

        m_DialogueText.text = "";
        m_CurrentLineIndex = 0;
        m_CurrentLineTyped = "";
        m_CurrentLine = m_DialogueLines[m_DialogueIndex].Replace("\\n", "\n").ToCharArray();
        // An empty line has no letter to type, so it is shown at once.
        m_DialogueState = m_CurrentLine.Length > 0 ? DialogueStates.typing : DialogueStates.idling;
        // Backdating the timer by one interval makes the typing check pass on the next frame, so
        // the first letter appears at once.
        m_TypingTimer = Time.time - m_TypingInterval;
    }

    private void EndDialogue()
    {
        LevelManager.instance.LoadLevel(0);
    }
}
