using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A y-axis label of a bar chart.
/// </summary>
public class Graduation : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The text showing the graduation value.")]
    private Text _text = default;

    public void SetValue(string value) => _text.text = value;
}
