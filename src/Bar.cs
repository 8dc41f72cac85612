/*
 * Holds a chart bar's label: BarChart writes the formatted value through SetText, then calls
 * UpdateTextPosition once the bar's anchors are set.
 */
using UnityEngine;
using UnityEngine.UI;

public class Bar : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The rect transform of the bar.")]
    private RectTransform _fill = default;

    [SerializeField]
    [Tooltip("The text displaying the value of the bar")]
    private RectTransform _textValue = default;

    public void SetText(string text) => _textValue.GetComponent<Text>().text = text;

    public void UpdateTextPosition()
    {
        // A label taller than the fill is shifted up by half its height, otherwise down by half; a
        // label 20 high gets y 10 or -10.
        if (_fill.rect.height < _textValue.rect.height)
            _textValue.anchoredPosition = new Vector2(_textValue.anchoredPosition.x, _textValue.rect.height / 2);
        else
            _textValue.anchoredPosition = new Vector2(_textValue.anchoredPosition.x, -_textValue.rect.height / 2);
    }
}
