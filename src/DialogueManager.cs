/*
 * Types a scene's dialogue lines out letter by letter and switches to the menu scene when they run
 * out. Start reads the saved effect volume and begins the first line. Each Update first checks
 * Pause, then lets any key either finish the line being typed or start the next one, then prints
 * at most one letter once the typing interval has passed. Lines are appended below one another in
 * the same text, so earlier lines stay visible. FormatString is a separate static helper that
 * swaps button tokens for labels of the current control scheme.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DialogueManager : MonoBehaviour
{
    #region Singleton
    public static DialogueManager instance;
    
    /// <summary>
    /// The first DialogueManager to wake becomes instance; every later one destroys its whole
    /// GameObject.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        if (instance != this)
        {
            Destroy(gameObject);
        }
    }
    #endregion

    [SerializeField] private float m_TypingInterval;
    /// <summary>
    /// Time of the last printed letter; the next letter is due once Time.time passes this plus
    /// m_TypingInterval.
    /// </summary>
    [SerializeField] private float m_TypingTimer;
    private char[] m_CurrentLineChars;
    /// <summary>
    /// Text built up across all lines of the section; it is what dialogueText shows, and nothing
    /// here clears it.
    /// </summary>
    private string m_CurrentLineTyped = "";
    private string m_CurrentLineString;
    /// <summary>
    /// Position of the next character of the current line to print.
    /// </summary>
    private int m_CurrentLineIndex;
    private TypingStates _typingState;

    public Text dialogueText;

    [SerializeField] private AudioClip _sfx;

    [SerializeField] private string[] _dialogueLines;
    [SerializeField] private bool canAdvance; //Is the dialogue waiting for input to continue?
    [SerializeField] private bool branches; //Does dialogue have conditional branching?
    [SerializeField] private bool checkSuccess; //Is it evaluating success of input JUMP DASH etc
    [SerializeField] private bool autoSuccess; //Is success automatically on?

    int index; //Dialogue Index

    [SerializeField] private bool _captureInput;
    public bool CaptureInput => _captureInput;

    // Use this for initialization
    void Start()
    {
        Cursor.visible = false;
        audioS = GetComponent<AudioSource>();
        // The volume is saved as an integer step; the default 6 gives a volume of 0.6.
        var volume = PlayerPrefs.GetInt("SFX_volume", 6);
        audioS.volume = volume / 10f;
        StartSection();
    }

    // Update is called once per frame
    void Update()
    {
        // Pause leaves the dialogue at once, and the return keeps the rest of the frame from also
        // treating the press as an advance.
        if (Input.GetButtonDown("Pause"))
        {
            dialogueText.text = "-LOADING-";
            SceneManager.LoadScene("EndlessMenu");
            return;
        }
        // The first press on a line still being typed only completes it, and the next press moves
        // on, so no line is skipped without being shown in full.
        if (canAdvance && Input.anyKeyDown)
        {
            if (_typingState == TypingStates.TYPING)
            {
                PrintFullLine();
            }
            else
            {
                // index is raised before the bounds check, so after the last line it equals the
                // array length and the scene ends instead.
                index++;
                if (index < _dialogueLines.Length) //check there IS a next dialogue
                {
                    //Show Next Dialogue
                    AdvanceDialogue();
                }
                else
                {
                    EndDialogue();
                }
            }
        }
        switch (_typingState)
        {
            case TypingStates.TYPING:
                // At most one letter prints per frame, and the timer moves by a fixed interval
                // rather than to Time.time, so after a slow frame the following frames keep
                // printing until it catches up. With interval 0.05 and a line started at t=10, the
                // timer is 9.95; a frame at 10.02 prints and sets it to 10.00, and a frame at
                // 10.04 waits.
                if (Time.time > m_TypingTimer + m_TypingInterval)
                {
                    PrintNextLetter();
                    m_TypingTimer += m_TypingInterval;
                }
                break;
            case TypingStates.IDLE:
                break;
            default:
                // Only TYPING and IDLE are handled; any other state throws.
                throw new ArgumentOutOfRangeException();
        }
    }

    void StartSection()
    {
        // _dialogueLines must hold at least one entry, since StartLine reads element 0.
        index = 0;

        AdvanceDialogue();
        canAdvance = true;
    }

    void AdvanceDialogue()
    {
        _captureInput = true;
        StartLine();
    }

    /// <summary>
    /// takes input string and returns it with buttons replaced with glyphs based on control scheme
    /// </summary>
    public static string FormatString(string input)
    {
        // [YN] is expanded first so that the [Y] and [N] it produces are replaced by the scheme
        // switch below. With KEYBOARD, "[YN]" becomes a line break followed by "- Z - Yes   - X -
        // No".
        input = input.Replace("[YN]", "\n[Y] Yes   [N] No");
        
        // A control type without a case leaves the bracket tokens in the text unchanged.
        switch (Settings.CurrentControlType)
        {
            case ControlType.XBOX:
                input = input.Replace("[Y]", "- A -");
                input = input.Replace("[N]", "- B -");
                input = input.Replace("[JUMP]", "{");
                input = input.Replace("[DASH]", "|");
                input = input.Replace("[GRAPPLE]", "Right Bumper");
                input = input.Replace("[0]", "{");
                input = input.Replace("[1]", "|");
                input = input.Replace("[2]", "¡");
                input = input.Replace("[ATTACKA]", "}");
                input = input.Replace("[ATTACKB]", "¡");
                break;
            case ControlType.KEYBOARD:
                input = input.Replace("[Y]", "- Z -");
                input = input.Replace("[N]", "- X -");
                input = input.Replace("[JUMP]", "- Z -");
                input = input.Replace("[DASH]", "- X -");
                input = input.Replace("[GRAPPLE]", "- C -");
                input = input.Replace("[0]", "- Z -");
                input = input.Replace("[1]", "- X -");
                input = input.Replace("[2]", "- C -");
                input = input.Replace("[ATTACKA]", "- X -");
                input = input.Replace("[ATTACKB]", "- S -");
                break;
            case ControlType.PS4:
                input = input.Replace("[Y]", " X ");
                input = input.Replace("[N]", " O ");
                input = input.Replace("[JUMP]", "{");
                input = input.Replace("[DASH]", "|");
                input = input.Replace("[GRAPPLE]", " R1 ");
                input = input.Replace("[0]", "{");
                input = input.Replace("[1]", "|");
                input = input.Replace("[2]", "¡");
                input = input.Replace("[ATTACKA]", "}");
                input = input.Replace("[ATTACKB]", "¡");
                break;
        }
        
        // Spaces next to a written backslash-n pair are dropped before the pair becomes a real
        // line break, so neither resulting line keeps a stray edge space.
        input = input.Replace(" \\n", "\\n");
        input = input.Replace("\\n ", "\\n");
        input = input.Replace("\\n", "\n");
        
        return input;

    }

    private void PrintNextLetter()
    {
        // Spaces are typed silently; every other character plays the typing sound.
        if (m_CurrentLineChars[m_CurrentLineIndex] != ' ')
        {
            PlaySFX();
        }

        m_CurrentLineTyped += m_CurrentLineChars[m_CurrentLineIndex];
        m_CurrentLineIndex++;

        dialogueText.text = m_CurrentLineTyped;

        // Typing stops after the last character, so the next key press advances instead of
        // completing the line.
        if (m_CurrentLineIndex >= m_CurrentLineChars.Length)
        {
            _typingState = TypingStates.IDLE;
        }
    }

    private AudioSource audioS;
    
    void PlaySFX()
    {
        audioS.clip = _sfx;
        // Each letter gets a random pitch between 0.9 and 1.1.
        audioS.pitch = UnityEngine.Random.Range(0.9f,1.1f);
        audioS.Play();
    }

    private void PrintFullLine()
    {
        // Appends only the untyped remainder from m_CurrentLineIndex on; the index fits this
        // string because m_CurrentLineChars was split from the same string.
        m_CurrentLineTyped += m_CurrentLineString.Substring(m_CurrentLineIndex);
        dialogueText.text = m_CurrentLineTyped;
        _typingState = TypingStates.IDLE;
    }

    private void StartLine()
    {
        m_CurrentLineIndex = 0;
        // Every line after the first starts on a new row beneath the text already shown.
        if (m_CurrentLineTyped.Length > 0)
        {
            m_CurrentLineTyped += "\n";
        }

        // A literal backslash-n in the stored line becomes a real line break before the characters
        // are split out.
        m_CurrentLineString = _dialogueLines[index].Replace("\\n", "\n");
        m_CurrentLineChars = m_CurrentLineString.ToCharArray();

        // An empty line has no letter to type, so it is shown at once.
        _typingState = m_CurrentLineChars.Length > 0 ? TypingStates.TYPING : TypingStates.IDLE;
        // Setting the timer one interval back makes the first letter due on the next frame.
        m_TypingTimer = Time.time - m_TypingInterval;
    }

    void EndDialogue()
    {
        dialogueText.text = "-LOADING-";
        SceneManager.LoadScene("EndlessMenu");
    }
}
