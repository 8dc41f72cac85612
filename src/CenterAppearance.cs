using UnityEngine;

public class CenterAppearance : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The sprite renderer handling the delay indicator.")]
    private SpriteRenderer _delay = default;
    [SerializeField] private Color _waitPatientColor = Color.black;
    [SerializeField] private Color _waitDelayColor = Color.black;
    private Color _initialColor = Color.black;

    private void Awake()
    {
        // The Set methods write the SpriteRenderer tint, so its colour is the one to restore.
        _initialColor = GetComponent<SpriteRenderer>().color;

        SetDelayProgress(0);
    }

    /// <summary>
    /// Set the delay point progression value.
    /// </summary>
    /// <param name="progress">Percentage of the progression. (eg : 1 = 100% of _delay)</param>
    public void SetDelayProgress(float progress)
    {
        // Create a new mat to override _Arc1 value for custom progress.
        Material previous = _delay.material;
        Material mat = new Material(previous);
        mat.name = "RadialFill (modified)";
        mat.SetFloat("_Arc1", (1 - progress) * 360.0f);

        _delay.material = mat;
        // The replaced material is this renderer's own copy, so it is released.
        Destroy(previous);
    }

    public void SetWaitDelay()
    {
        GetComponent<SpriteRenderer>().color = _waitDelayColor;
    }

    public void SetWaitPatient()
    {
        SetDelayProgress(0);
        GetComponent<SpriteRenderer>().color = _waitPatientColor;
    }

    public void ResetToDefault()
    {
        SetDelayProgress(0);
        GetComponent<SpriteRenderer>().color = _initialColor;
    }
}
