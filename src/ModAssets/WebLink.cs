/*
 * Opens the url field through Application.OpenURL when OpenLink is called.
 */
using UnityEngine;

public class WebLink : MonoBehaviour
{
    public string url;
    public void OpenLink()
    {
        Application.OpenURL(url);
    }
}
