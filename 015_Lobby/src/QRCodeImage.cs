/*
 * Turns a string into a 256x256 QR code with ZXing and shows it as a sprite on a UI Image.
 * SetImage runs the generation in a coroutine and keeps its handle, while ClearQRCode only removes
 * the sprite.
 */
using System.Collections;
using com.telbeno.common.log;
using UnityEngine;
using UnityEngine.UI;
using ZXing;
using ZXing.Common;

public class QRCodeImage : MonoBehaviour
{
    protected readonly ILog logger = LoggerFactory.getLogger(typeof(QRCodeImage));

    [SerializeField] private Image targetImage;

    private Coroutine loadRoutine;

    public void ClearQRCode()
    {
        targetImage.sprite = null;
    }

    public void SetImage(string url)
    {
        if (loadRoutine != null)
        {
            StopCoroutine(loadRoutine);
            loadRoutine = null;
        }
        // All of the generation runs before the first yield, so the sprite is set during this
        // call. The coroutine is started on GameTerminal.Instance rather than on this component.
        loadRoutine = GameTerminal.Instance.StartCoroutine(LoadImage(url));
    }

    private IEnumerator LoadImage(string url)
    {
        BarcodeWriter barcodeWriter = new BarcodeWriter
        {
            Format = BarcodeFormat.QR_CODE,
            Options = new EncodingOptions
            {
                Width = 256,
                Height = 256,
                Margin = 1
            }
        };

        // The texture size matches the 256x256 encoding options, so SetPixels32 gets one colour
        // per texture pixel.
        Texture2D texture2D = new Texture2D(256, 256);
        texture2D.SetPixels32(barcodeWriter.Write(url));
        texture2D.Apply();
        var qr_code_sprite = TextureToSprite(texture2D);

        targetImage.sprite = qr_code_sprite;
        logger.DEBUG(LogCategory.LOBBY, "Pix instalation QR code generated");

        yield return null;
    }

    private Sprite TextureToSprite(Texture2D texture)
    {
        // The sprite covers the whole texture, with its pivot at the centre.
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}
