using UnityEngine;

/// <summary>
/// The image of the day the client's server sends, shown on the client message screen.
/// </summary>
public class ImageOfTheDay : MonoBehaviour
{
    public bool imageEnabled;
    public string url;

    public void SetImageEnabled(bool enabled)
    {
        imageEnabled = enabled;
    }

    public void SetImage(string imageUrl)
    {
        url = imageUrl;
    }

    public void Activate()
    {
        gameObject.SetActive(imageEnabled);
    }
}
