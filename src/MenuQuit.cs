/*
 * Closes the application from a UI button; in the Unity editor Application.Quit does nothing.
 */
using UnityEngine;

public class MenuQuit : MonoBehaviour
{
    public void OnQuitClicked() {
       Application.Quit();
    }
}
