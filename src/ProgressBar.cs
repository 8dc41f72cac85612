/*
 * Shows progress by setting the right anchor of _fill to the value, either at once or through a
 * coroutine that eases from the last drawn value to the target over _animationTime seconds.
 * Setting Progress to its current value does nothing, and a new value cancels any running
 * animation. _baseProgress is clamped to [0,1] in the editor and applied on Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
    private float _progress = 0.0f;
    /// <summary>
    /// Value the animation last drew; a new animation starts from here, not from the previous
    /// target.
    /// </summary>
    private float _animProgress = 0.0f;

    [SerializeField]
    [Tooltip("The transformation of the fill used to display the current progression")]
    private RectTransform _fill;

    [SerializeField]
    [Tooltip("The initial progress of the bar")]
    private float _baseProgress;

    [Header("Animation")]

    /// <summary>
    /// Determines whether the bar should feature an animation when it moves.
    /// </summary>
    [SerializeField] 
    private bool _useAnimation;

    /// <summary>
    /// Time to complete the animation in seconds. If <= 0, the animation is instantaneous.
    /// </summary>
    [SerializeField] 
    private float _animationTime = 0.5f;

    private Coroutine _animCoroutine;

    public float Progress
    {
        get => _progress;
        set
        {
            if (_progress == value) { return; }

            _progress = value;
            UpdateProgressBar();
        }
    }


    private void Awake()
    {
        Progress = _baseProgress; // Initialize the progress once the other fields are set.
    }

    private void UpdateProgressBar()
    {
        // Update the state of the progress bar
        if (_useAnimation)
        {
            // Stopping the old coroutine keeps it from writing anchors after the new one has
            // started.
            if (_animCoroutine is not null) { StopCoroutine(_animCoroutine); }
            _animCoroutine = StartCoroutine(AnimCoroutine(_progress));
        }
        else {
            _fill.anchorMax = new Vector2(_progress, _fill.anchorMax.y);
        }
    }

    IEnumerator AnimCoroutine(float progressTarget)
    {
        var time = 0.0f;
        var start = _animProgress;

        while (time < _animationTime)
        {
            yield return new WaitForEndOfFrame();
      
            // time lags one frame behind. With 0.5 s and 0.1 s frames, t runs 0, 0.2, 0.4, 0.6 and
            // 0.8, then the target is written after the loop. With _animationTime <= 0 the loop is
            // skipped entirely.
            float t = time / _animationTime;

            _animProgress = Mathf.Lerp(start, progressTarget, Easing.Quadratic.Out(t));
            _fill.anchorMax = new Vector2(_animProgress, _fill.anchorMax.y);
            time = Mathf.Min(_animationTime, time + Time.deltaTime);
        }

        _animProgress = progressTarget;
        _fill.anchorMax = new Vector2(_animProgress, _fill.anchorMax.y);
    }

    private void OnValidate()
    {
        if (_fill == null) { return; }

        // The Progress setter does not clamp, so only the inspector value is kept within the 0 to
        // 1 anchor range.
        _baseProgress = Mathf.Clamp01(_baseProgress);
        _progress = _baseProgress;
        UpdateProgressBar();
    }

    private void OnDestroy()
    {
        if (_animCoroutine is not null) { StopCoroutine(_animCoroutine); }
    }
}
