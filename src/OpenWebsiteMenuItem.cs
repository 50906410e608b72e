/*
 * Opens _siteName as a URL on selection, replacing the base action.
 */
using UnityEngine;

public class OpenWebsiteMenuItem : MenuItem
{
    [SerializeField]
    private string _siteName;

    public override void PerformAction()
    {
        Application.OpenURL(_siteName);
    }
}
