/*
 * Shows one game's name with an on/off state: setting isON recolours img and, when a description
 * text is present and active, swaps in the matching description string. The Button and GameTitle
 * properties let a parent panel wire clicks and set the name shown in label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GameLabelOnOff : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private TextMeshProUGUI label;
    [SerializeField] private Image img;
    [SerializeField] private Button btn;

    [Header("GAME TAG")]
    [SerializeField] private string gameTag;

    [Header("On/Off Textual Description")]
    [SerializeField] private TextMeshProUGUI textDescription;
    [SerializeField] protected string enabledDesc;
    [SerializeField] protected string disabledDesc;
    
    [Header("Colors")]
    [SerializeField] protected Color enabledColor;
    [SerializeField] protected Color disabledColor;

    private bool _isON;
    /// <summary>
    /// The visuals are updated before _isON is stored, so an override of SetOnOff or SetTextDesc
    /// sees the new state only through its argument.
    /// </summary>
    public bool isON {
        get {
            return _isON;
        }
        set {
            SetOnOff(value);
            SetTextDesc(value);
            _isON = value;
        }
    }

    public Button Button {
        get {
            return btn;
        }
    }

    public string GameTitle { 
        get {
            return gameTag;
        } 
        set {
            gameTag = value;
            label.text = gameTag;
        }
    }

    protected virtual void SetOnOff(bool state)
    {
        if (state)
        {
            img.color = enabledColor;
        }
        else
        {
            img.color = disabledColor;
        }
    }

    protected virtual void SetTextDesc(bool state)
    {        
        // A missing or inactive description is left alone, and an empty description string keeps
        // whatever text was shown before.
        if (textDescription != null && textDescription.gameObject.activeSelf)
        {
            if (state && !string.IsNullOrEmpty(enabledDesc))
            {
                textDescription.text = enabledDesc;
            }
            else if (!state && !string.IsNullOrEmpty(disabledDesc))
            {
                textDescription.text = disabledDesc;
            }
        }
    }
}
