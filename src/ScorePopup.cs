/*
 * Shows a score string on a UI Text and plays a pop animation through the Animator that
 * RequireComponent guarantees. Each DisplayScore overload sets the text first, may move the object
 * to a given position, then fires either the "Trigger" or the "TriggerLong" animator trigger. The
 * Animator is cached in Start, so DisplayScore depends on Start having run.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class ScorePopup : MonoBehaviour
{
    [SerializeField]
    private Text m_ScoreText;

    private Animator m_Anim;

    // Use this for initialization
    void Start () {
        m_Anim = GetComponent<Animator>();

        // The text turns white only when the stored "Neon" preference is exactly "Please"; any
        // other stored value, or no stored value, leaves the colour set in the editor.
        if (PlayerPrefs.GetString("Neon") == "Please")
        {
            m_ScoreText.color = Color.white;
        }
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void DisplayScore(string score)
    {
        m_ScoreText.text = score;
        m_Anim.SetTrigger("Trigger");
    }

    public void DisplayScore(string score, bool isLong)
    {
        m_ScoreText.text = score;


        if(isLong)
        {
            m_Anim.SetTrigger("TriggerLong");
        }
        else
        {
            m_Anim.SetTrigger("Trigger");

        }
    }

    public void DisplayScore(string score, Vector2 pos)
    {
        m_ScoreText.text = score;
        transform.position = pos;
        m_Anim.SetTrigger("Trigger");
    }

    public void DisplayScore(string score, Vector2 pos, bool isLong)
    {
        m_ScoreText.text = score;
        transform.position = pos;

        if (isLong)
        {
            m_Anim.SetTrigger("TriggerLong");
        }
        else
        {
            m_Anim.SetTrigger("Trigger");
        }
    }
}
