/*
 * Controls master volume and the volume button. Slider changes are written to the cabinet's saved
 * master volume and to AudioListener. The slider opens or closes from the button, playing a click
 * sound. The whole control fades out and stops taking input at bonus transition start or big win
 * start, and fades back in when they end.
 */
using UnityEngine;
using UnityEngine.UI;
using com.telbeno.cabinet;
using DG.Tweening;
public class VolumeControl : MonoBehaviour
{
    [SerializeField]
    private Slider volumeSlider;
    private CanvasGroup canvasGroup;
    [Header("Toggle Volume Button")]
    [SerializeField]
    private Image buttonImg;
    [SerializeField]
    private Image[] glows;
    [SerializeField]
    private Sprite offSprite;
    [SerializeField]
    private Sprite onSprite;
    [SerializeField]
    private AudioClipCollection onClickSfx;
    private bool volumeSliderState;
    /// <summary>
    /// Saved in Awake so fade-in restores the designed raycast setting rather than forcing true.
    /// </summary>
    private bool defaultBlockRaycasts;
    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        defaultBlockRaycasts = canvasGroup.blocksRaycasts;
    }
    void Start()
    {
        // Starts with the slider closed and no sound; the saved volume is applied to the slider
        // and listener.
        DisableVolumeSlider();
        if (volumeSlider != null)
        {
            volumeSlider.value = Cabinet.gameModel.masterVolume.Value;
            AudioListener.volume = volumeSlider.value;
        }
        foreach(Image glow in glows)
        {
            // Glows start fully transparent; FadeGlowUP and FadeGlowDown switch them between alpha
            // 1 and 0.
            glow.color = new Color(glow.color.r, glow.color.g, glow.color.b, 0);
        }
    }
    void OnEnable()
    {
        // Requires the game controller and its BigWinUI to exist whenever this component is
        // enabled or disabled.
        Singleton<AbstractGameController>.Instance.OnBonusTransitionInStart += OnBonusTransitionStart;
        Singleton<AbstractGameController>.Instance.OnBonusEndEvent += OnBonusEnd;

        Singleton<AbstractGameController>.Instance.Layout.BigWinUI.OnBigWinEnd += FadeInVolumeControl; ;
        Singleton<AbstractGameController>.Instance.Layout.BigWinUI.OnBigWinStart += FadeOutVolumeControl;
    }
    void OnDisable()
    {
        Singleton<AbstractGameController>.Instance.OnBonusTransitionInStart -= OnBonusTransitionStart;
        Singleton<AbstractGameController>.Instance.OnBonusEndEvent -= OnBonusEnd;

        Singleton<AbstractGameController>.Instance.Layout.BigWinUI.OnBigWinEnd -= FadeInVolumeControl; ;
        Singleton<AbstractGameController>.Instance.Layout.BigWinUI.OnBigWinStart -= FadeOutVolumeControl;
    }
    public void OnVolumeSliderChange()
    {
        Cabinet.gameModel.masterVolume.Value = volumeSlider.value;
        AudioListener.volume = volumeSlider.value;
    }
    public void ToggleVolumeSlider()
    {
        // The state is flipped here, then Enable or Disable assigns it again.
        volumeSliderState = !volumeSliderState;
        if(volumeSliderState == true)
        {
            EnableVolumeSlider(true);
            return;
        }
        DisableVolumeSlider(true);
    }
    
    public void EnableVolumeSlider(bool sound = false)
    {
        volumeSliderState = true;
        volumeSlider.gameObject.SetActive(true);
        buttonImg.sprite = onSprite;
        if (sound && onClickSfx != null)
        {
            SoundManager.Instance?.PlaySingle(onClickSfx);
        }
    }
    public void DisableVolumeSlider(bool sound = false)
    {
        volumeSliderState = false;
        volumeSlider.gameObject.SetActive(false);
        buttonImg.sprite = offSprite;
        if (sound && onClickSfx != null)
        {
            SoundManager.Instance?.PlaySingle(onClickSfx);
        }
    }

    private void OnBonusTransitionStart(BonusBase bonus)
    {
        FadeOutVolumeControl();
    }
    private void OnBonusEnd(BonusBase bonus)
    {
        FadeInVolumeControl();
    }
    private void FadeInVolumeControl()
    {
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = defaultBlockRaycasts;
        // Input is restored immediately, but the 0.5 second alpha ramp is skipped while a big win
        // is active.
        if (!Singleton<AbstractGameController>.Instance.Layout.BigWinActive)
        {
            StartCoroutine(CoroutineUtility.CurveRoutine(0.5f, (t, v) =>
            {
                canvasGroup.alpha = v;
            }));
        }
    }

    private void FadeOutVolumeControl()
    {
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;

        StartCoroutine(CoroutineUtility.CurveRoutine(0.5f, (t, v) =>
        {
            // Mirrors fade-in: alpha runs from 1 toward 0 over 0.5 seconds as the curve value
            // rises.
            canvasGroup.alpha = 1 - v;
        }));
    }
    public void FadeGlowUP()
    {
        foreach (Image glow in glows)
        {
            glow.color = new Color(glow.color.r, glow.color.g, glow.color.b, 1);
        }
    }
    public void FadeGlowDown()
    {
        foreach (Image glow in glows)
        {
            glow.color = new Color(glow.color.r, glow.color.g, glow.color.b, 0);
        }
    }

}
