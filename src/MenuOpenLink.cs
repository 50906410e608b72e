/*
 * Opens m_URL through Application.OpenURL whenever OpenLink is invoked.
 */
using UnityEngine;

public class MenuOpenLink : MonoBehaviour
{
    [SerializeField] private string m_URL;

    public void OpenLink()
    {
        Application.OpenURL(m_URL);
    }
}
