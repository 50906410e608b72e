/*
 * Quits the application on selection instead of running the base menu action.
 */
using UnityEngine;

public class ExitMenuItem : MenuItem
{
    public override void PerformAction()
    {
        Application.Quit();
    }
}
