using UnityEngine;

/// <summary>
/// Switches the objective sprite colour between waiting states and drives a radial fill for the
/// delay indicator.
/// </summary>
public class ObjectiveAppearance : MonoBehaviour
{
    [SerializeField] private Color _waitPatientColor = Color.black;
    [SerializeField] private Color _waitDelayColor = Color.black;
    private Color _initialColor = Color.black;

    [SerializeField]
    [Tooltip("The sprite renderer handling the delay indicator.")]
    private SpriteRenderer _delay;


    private void Awake()
    {
        // The tint is read before any SetWait call so ResetToDefault can bring it back.
        _initialColor = GetComponent<SpriteRenderer>().color;
        SetDelayProgress(0.0f);
    }

    public void SetDelayProgress(float progress)
    {
        // A new material is built on every call so the change does not touch the shared source
        // material, and the one it replaces is released; the "_Arc1" angle goes from 360 at
        // progress 0 down to 0 at progress 1, e.g. 0.25 gives 270.
        Material previousMaterial = _delay.material;
        Material delayRendererMaterial = new Material(previousMaterial);
        delayRendererMaterial.name = "RadialFill (modified)";
        delayRendererMaterial.SetFloat("_Arc1", (1.0f - progress) * 360.0f);
        _delay.material = delayRendererMaterial;
        Destroy(previousMaterial);
    }

    public void SetWaitDelay()
    {
        GetComponent<SpriteRenderer>().color = _waitDelayColor;
    }

    public void SetWaitPatient() 
    {
        GetComponent<SpriteRenderer>().color = _waitPatientColor;
    }

    public void ResetToDefault()
    {
        GetComponent<SpriteRenderer>().color = _initialColor;
    }

}
