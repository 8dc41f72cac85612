using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Popup : MonoBehaviour
{
    [SerializeField]
    private Color _neutralColor = Color.white;
    [SerializeField]
    private Color _goodMessageColor = new Color(0.6730908f, 1.0f, 0.6179246f);
    [SerializeField]
    private Color _prettyBadColor = new Color(0.8961449f, 231.0f/255f, 96.0f / 255f);
    [SerializeField]
    private Color _badColor = new Color(1.0f, 177.0f/255f, 177.0f/255f);

    [Header("Necessary elements")]
    [SerializeField]
    [Tooltip("The root element of the popup that contains everything needed to work.")]
    private GameObject _rootElement;

    [SerializeField]
    [Tooltip("The title background color.")]
    private Image _barColor;

    [SerializeField]
    [Tooltip("The title text.")]
    private Text _titleText;

    [SerializeField]
    [Tooltip("The text content.")]
    private Text _contentText;

    [SerializeField]
    [Tooltip("The yes button.")]
    private Button _yesButton;

    [SerializeField]
    [Tooltip("The no button.")]
    private Button _noButton;

    [SerializeField]
    [Tooltip("The ok button.")]
    private Button _okButton;

    [SerializeField]
    [Tooltip("The confirm button.")]
    private Button _confirmButton;

    [SerializeField]
    [Tooltip("The cancel button.")]
    private Button _cancelButton;

    [SerializeField]
    [Tooltip("The close button.")]
    private Button _closeButton;

    private Dictionary<ButtonType, Button> _buttonTypeToButton;
    private Dictionary<Type, Color> _typeToColor;

    private Type _type;

    private string title
    {
        get => _titleText.text;
        set => _titleText.text = value;
    }

    private string content
    {
        get => _contentText.text;
        set => _contentText.text = value;
    }

    private bool toggled
    {
        get => _rootElement.activeSelf;
        set => _rootElement.SetActive(value);
    }


    public void Awake()
    {
        // Hide runs before the button dictionary exists, so listener clearing has to be skipped
        // here.
        Hide(clearButtonSettings: false);
        _buttonTypeToButton = new Dictionary<ButtonType, Button>
        {
            { ButtonType.Yes, _yesButton },
            { ButtonType.No, _noButton },
            { ButtonType.Ok, _okButton },
            { ButtonType.Confirm, _confirmButton },
            { ButtonType.Cancel, _cancelButton },
            { ButtonType.Close, _closeButton },
        };

        _typeToColor = new Dictionary<Type, Color>
        {
            { Type.Neutral, _neutralColor },
            { Type.Good, _goodMessageColor},
            { Type.PrettyBad, _prettyBadColor},
            { Type.Bad, _badColor },
        };

        // _type already defaults to Neutral, so SetType would return early: the bar colour is
        // written here.
        _barColor.color = _typeToColor[_type];
        SetType(Type.Neutral);
    }

    public enum ButtonType
    {
        /// <summary>
        /// The values are separate bits, so several buttons can be combined with | and tested with
        /// HasFlag in Pop.
        /// </summary>
        Yes = (1 << 0),
        No  = (1 << 1),
        Ok = (1 << 2),
        Confirm = (1 << 3),
        Cancel = (1 << 4),
        Close = (1 << 5),
    }

    /// <summary>
    /// Type of the popup that define style.
    /// </summary>
    public enum Type
    {
        Neutral,
        Good,
        PrettyBad,
        Bad
    }

    /// <summary>
    /// Displays the popup with given parameters.
    /// </summary>
    /// <param name="type">Type of the popup (for its styling).</param>
    /// <param name="title">Title text.</param>
    /// <param name="content">Content text.</param>
    /// <param name="buttons">A combination (union, |) of the buttons available.</param>
    public void Pop(Type type, string title, string content, ButtonType buttons, List<UnityAction> actions)
    {
        this.title = title;
        this.content = content;

        SetType(type);

        // Actions are used in dictionary-key order: Yes, No, Ok, Confirm, Cancel, Close. The list
        // must hold one action per selected flag, given in that order.
        var enumerator = actions.GetEnumerator();
        enumerator.MoveNext();
        foreach (ButtonType btnType in _buttonTypeToButton.Keys)
        {
            Button btn = _buttonTypeToButton[btnType];

            // Enable it, add the action to it if UI button is to be shown. Else, just disable it.
            if (buttons.HasFlag(btnType))
            {
                // Listeners pile up across calls; Hide with its default argument or
                // ClearButtonSettings removes them.
                btn.onClick.AddListener(enumerator.Current);
                btn.gameObject.SetActive(true);
                enumerator.MoveNext();
            }
            else
            {
                btn.gameObject.SetActive(false);
            }

        }

        _rootElement.SetActive(true);
    }

    /// <summary>
    /// Sets the type of the popup, that influences its styling.
    /// </summary>
    /// <param name="type">The new type.</param>
    public void SetType(Type type)
    {
        // When the type is unchanged, the bar colour is not written again.
        if (_type == type) { return; }

        _type = type;
        _barColor.color = _typeToColor[type];
    }
    
    /// <summary>
    /// Hides the popup, removes all listeners.
    /// </summary>
    public void Hide(bool clearButtonSettings = true)
    {
        _rootElement.SetActive(false);
        if (clearButtonSettings) { ClearButtonSettings(); }
    }

    /// <summary>
    /// Removes listeners on all buttons.
    /// </summary>
    public void ClearButtonSettings() 
    {
        foreach (Button btn in _buttonTypeToButton.Values)
        {
            btn.onClick.RemoveAllListeners();
        }
    }
}
