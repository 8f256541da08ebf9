using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button drawn by a UI image.
/// </summary>
public class ImageButton : GenericButton
{
    [SerializeField] protected Image img;

    protected override void Awake()
    {
        base.Awake();
        if (img == null)
            img = GetComponent<Image>();
    }

    public void SetImageAlpha(float alpha)
    {
        Color color = img.color;
        color.a = alpha;
        img.color = color;
    }
}
