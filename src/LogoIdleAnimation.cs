/*
 * Each frame, scales the RectTransform up from zero over the first three seconds of stopwatch time
 * along an S-shaped curve, then keeps it pulsing gently between 0.95 and 1.
 */
using System.Diagnostics;
using UnityEngine;

public class LogoIdleAnimation : MonoBehaviour
{
    Stopwatch _stopwatch;

    private RectTransform _rectTransform;

    private void Start()
    {
        _rectTransform = GetComponent<RectTransform>();
        _stopwatch = Stopwatch.StartNew();
        Animation();
    }

    private void Update()
    {
        Animation();
    }

    private void Animation()
    {
        if (_rectTransform)
            _rectTransform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, ScaleFromTime());
    }

    private float Ease(float x)
    {
        // A logistic curve centred at 0.5: x=0 gives about 0.0006 and x=1 about 0.9994, so it
        // meets the cosine phase near 1.
        return (1 / (1 + Mathf.Exp((-x + 0.5f) * 15)));
    }

    private float ScaleFromTime()
    {
        float t = (float)_stopwatch.Elapsed.TotalSeconds;

        if (_stopwatch.Elapsed.TotalSeconds < 3)
        {
            return Ease(t / 3);
        }

        return Mathf.Cos(t - 3) * 0.025f + 0.975f;
    }
}
