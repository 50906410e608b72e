/*
 * Logs the player into PlayFab with a custom ID kept in PlayerPrefs. With no saved ID, TryRandomID
 * makes a fresh 16-digit candidate and asks for an account to be created. Each creation failure
 * tries another candidate. On success the manager is told it is logged in and loads leaderboards.
 * A newly created account's IDs are saved, so later runs take the existing-account branch in
 * Start.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

public class PlayFabLogin : MonoBehaviour
{
    private string m_CandidateID;

    public void Start()
    {
        if (!PlayerPrefs.HasKey("CustomID"))
        {
            TryRandomID();
        }
        else
        {
            PlayFabClientAPI.LoginWithCustomID(
            new LoginWithCustomIDRequest
            {
                CustomId = PlayerPrefs.GetString("CustomID"),

            }, OnLoginSuccess, OnLoginFailure);
        }
    }

    private void OnLoginSuccess(LoginResult result)
    {
        PlayFabManager.instance.LoggedIn = true;
        PlayFabManager.instance.LoadLeaderboards();
        // m_CandidateID is set only by TryRandomID, so it is saved just for newly created
        // accounts.
        if (result.NewlyCreated)
        {
            PlayerPrefs.SetString("CustomID", m_CandidateID);
            PlayerPrefs.SetString("PlayFabID", result.PlayFabId);
            Debug.Log("New Account created with PlayFabID: " + PlayerPrefs.GetString("PlayFabID"));
        }
        else
        {
            Debug.Log("Logged into existing account with ID: " + PlayerPrefs.GetString("PlayFabID"));
        }
    }

    private void OnLoginFailure(PlayFabError error)
    {
        Debug.LogWarning("Something went wrong with your first API call.  :(");
        Debug.LogError("Here's some debug information:");
        Debug.LogError(error.GenerateErrorReport());
    }

    private void OnCreateAccountFailure(PlayFabError error)
    {
        Debug.LogWarning("Something went wrong with creating the account");
        Debug.LogError("Here's some debug information:");
        Debug.LogError(error.GenerateErrorReport());
        TryRandomID();
    }

    private void TryRandomID()
    {
        // Four values, each in 1111–9998 and so four digits long, join into a 16-digit string.
        m_CandidateID = SecureRange(1111, 9999).ToString() + SecureRange(1111, 9999).ToString() + SecureRange(1111, 9999).ToString() + SecureRange(1111, 9999).ToString();
        PlayFabClientAPI.LoginWithCustomID(
            new LoginWithCustomIDRequest
            {
                CustomId = m_CandidateID,
                CreateAccount = true

            }, OnLoginSuccess, OnCreateAccountFailure);
    }

    private static int SecureRange(int min, int max)
    {
        byte[] bytes = new byte[4];
        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
        {
            rng.GetBytes(bytes);
        }
        uint value = BitConverter.ToUInt32(bytes, 0);
        // The result lies in [min, max). With 1111 and 9999 the modulus is 8888, so values run
        // from 1111 to 9998.
        return min + (int)(value % (uint)(max - min));
    }
}
