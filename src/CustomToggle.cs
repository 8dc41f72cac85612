/*
 * A pointer-driven toggle whose images and graphics DOTween fades between colour states. Every
 * state change goes through UpdateAppearance, which derives tick opacity and background and
 * graphic colours from the toggled, hovered and disabled flags. Only toggling fires the Toggled
 * event, while hovering and disabling change the look alone. Awake draws the starting state with
 * no animation.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CustomToggle : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    [Header("UI elements")]
    [SerializeField]
    [Tooltip("The background of the toggle. (Mandatory)")]
    private Image _toggleBackground;
    [SerializeField]
    [Tooltip("The tick image.")]
    private Image _tick;
    [SerializeField]
    [Tooltip("The text.")]
    private List<Graphic> _graphics = new List<Graphic>();
    
    [Header("System attributes")]
    [SerializeField]
    [Tooltip("Is the toggle on by default?")]
    private bool _toggled;
    [SerializeField]
    [Tooltip("Is the toggle disabled by default?")]
    private bool _disabled;

    [Header("Customization")]
    [SerializeField]
    [Tooltip("The color of the background when the toggle is off.")]
    private Color _backgroundToggledOffColor;
    [SerializeField]
    [Tooltip("The color of the background when the toggle is on.")]
    private Color _backgroundToggledOnColor;
    [SerializeField]
    [Tooltip("The color that will be mixed with one of the two above when the toggle is disabled.")]
    private Color _backgroundDisabledColorMix;
    
    [SerializeField]
    [Tooltip("The color of the graphics when the toggle is off.")]
    private Color _graphicsToggledOffColor;
    [SerializeField]
    [Tooltip("The color of the graphics when the toggle is on.")]
    private Color _graphicsToggledOnColor;
    [SerializeField]
    [Tooltip("The color that will be mixed with one of the two above when the toggle is disabled")]
    private Color _graphicsDisabledColorMix;

    public UnityEventBool Toggled;

    private bool _pointerIn;

    public bool IsToggled
    {
        get => _toggled;
        // Assigning goes through Toggle, so it fires Toggled whenever the value changes.
        set => Toggle(value);
    }

    public bool Disabled
    {
        get => _disabled;
        set
        {
            // Changing Disabled updates the look but does not fire Toggled.
            if (_disabled == value) return;

            _disabled = value;
            UpdateAppearance();
        }
    }

    public void Toggle(bool on, bool force = false)
    {
        // force repaints and fires Toggled again even when the state is unchanged.
        if (_toggled == on && !force)
        {
            return;
        }

        _toggled = on;
        UpdateAppearance();
        // Fired after the look is updated, so a listener that switches the toggle straight back,
        // as CustomToggleGroup does at its limit, triggers a second update.
        Toggled.Invoke(_toggled);
    }

    private void Awake()
    {
        UpdateAppearance(true);
    }

    private void UpdateAppearance(bool instantaneous = false)
    {
        var animationDuration = instantaneous ? 0f : 0.2f;
        // The tick shows on hover as a preview of being on and stays while toggled; it is
        // optional, so a missing tick is skipped.
        _tick?.DOFade(_pointerIn || _toggled ? 1 : 0, animationDuration);

        var currentBackgroundColor = _toggled ? _backgroundToggledOnColor : _backgroundToggledOffColor;
        var graphicColor = _toggled ? _graphicsToggledOnColor : _graphicsToggledOffColor;

        if (_pointerIn && !_disabled)
        {
            // Hovering moves the background 20% of the way toward the other state's colour,
            // hinting at what a click will do; with black for off and white for on, a hovered off
            // toggle shows a 0.2 grey.
            currentBackgroundColor = Color.Lerp(_toggled ? _backgroundToggledOnColor : _backgroundToggledOffColor, _toggled ? _backgroundToggledOffColor : _backgroundToggledOnColor, 0.2f);
        }
        
        if (_disabled)
        {
            // Multiplying channel by channel darkens or fades the chosen colour; a white mix
            // leaves it unchanged, and the mix's alpha scales transparency.
            currentBackgroundColor = currentBackgroundColor.MultiplyComponentWise(_backgroundDisabledColorMix);
            graphicColor = graphicColor.MultiplyComponentWise(_graphicsDisabledColorMix);
        }

        _toggleBackground.DOColor(currentBackgroundColor, animationDuration);
        _graphics.ForEach(graphic => graphic.DOColor(graphicColor, animationDuration));
    }

    #region Pointer Methods
    
    public void OnPointerClick(PointerEventData eventData)
    {
        // Disabled toggles ignore clicks and entering; leaving still clears _pointerIn, so no hover
        // shows once enabled again.
        if (_disabled) return;
        
        Toggle(!_toggled);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (_disabled) return;
        
        _pointerIn = true;
        UpdateAppearance();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _pointerIn = false;
        if (_disabled) return;
        
        UpdateAppearance();
    }
    
    #endregion
}
