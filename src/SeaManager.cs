/*
 * Runs a timed coin-collecting round: coins register through AddCoin, CollectCoin counts them down
 * and calls End when none remain, and End shows the elapsed time and stores it in PlayerPrefs when
 * it beats the saved best. Initialize must be called to set the start time, which Update uses to
 * refresh the running clock every frame. The static instance is overwritten by whichever
 * SeaManager wakes last.
 */
using UnityEngine;
using UnityEngine.UI;

public class SeaManager : MonoBehaviour
{
    #region definitions

    public static SeaManager instance;

    private int m_CoinsLeft;

    private float m_TimeStarted;

    [SerializeField]
    private Text m_CoinText;
    [SerializeField]
    private Text m_TimeText;
    [SerializeField]
    private Text m_EndTimeText;
    [SerializeField]
    private Text m_BestTimeText;

    [SerializeField]
    private GameObject m_Huzzah;

    #endregion

    #region base overrides

    // Sort out the instance
    void Awake () {
        instance = this;

        // Force Screen Resolution
        Screen.SetResolution(1024, 576, false);

        // Set up score
        if(!PlayerPrefs.HasKey("Score"))
        {
            // A very large starting best time means the first finished round always beats it.
            PlayerPrefs.SetFloat("Score", 9999999.0f);
        }
    }

    void Start () {
	
	}
	
    void Update()
    {
        m_TimeText.text = GetFormattedTimeString(Time.time - m_TimeStarted);
    }

	#endregion

    #region public methods

    public void Initialize()
    {
        m_TimeStarted = Time.time;
    }

    public void AddCoin()
    {
        m_CoinsLeft++;
        m_CoinText.text = m_CoinsLeft.ToString();
    }

    public void CollectCoin()
    {
        m_CoinsLeft--;
        m_CoinText.text = m_CoinsLeft.ToString();

        // Checking < 1 rather than == 0 also ends the round if the count has gone below zero.
        if(m_CoinsLeft < 1)
        {
            End();
        }
    }

    public void End()
    {
        m_EndTimeText.text = GetFormattedTimeString(Time.time - m_TimeStarted);

        // Check Score
        if(Time.time - m_TimeStarted < PlayerPrefs.GetFloat("Score"))
        {
            PlayerPrefs.SetFloat("Score", Time.time - m_TimeStarted);
        }

        m_BestTimeText.text = GetFormattedTimeString(PlayerPrefs.GetFloat("Score"));

        // Set things up
        m_Huzzah.SetActive(true);
    }

    public static string GetFormattedTimeString(float timer)
    {
        float raw = Mathf.Floor(timer);
        // Hundredths of a second, e.g. 75.437 gives raw 75, mils 43 and mins 1, then raw becomes
        // 15, formatted as "01:15:43".
        float mils = Mathf.Floor((timer - raw) * 100.0f);
        float mins = Mathf.Floor(raw / 60.0f);
        raw %= 60.0f;

        return AddZerosToTimeString(mins) + ":" + AddZerosToTimeString(raw) + ":" + AddZerosToTimeString(mils);
    }

    public static string AddZerosToTimeString(float input)
    {
        string output = "00";

        // Pads to two digits: 7 becomes "07", values of 10 or more print as they are, and anything
        // below 1, including 0, yields "00".
        if (input >= 10)
        {
            output = input.ToString();
        }
        else if (input >= 1)
        {
            output = "0" + input.ToString();
        }

        return output;
    }

    #endregion
}
