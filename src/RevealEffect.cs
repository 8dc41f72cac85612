/*
 * Slides a UI element vertically and fades the listed images and texts, either to reveal it or to
 * hide it. Show and Hide each stop any running animation and start one coroutine. On each step,
 * that coroutine turns elapsed time into an eased progress from 0 to 1. It places the element
 * between its rest height and that height plus the displacement, and sets each graphic's alpha
 * from the progress. The rest height is read once, in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RevealEffect : MonoBehaviour
{
    [SerializeField, Tooltip("Duration of the effect (in seconds).")]
    private float _duration = 0.4f;

    [SerializeField, Tooltip("The element on which the effect will be applied.")]
    private RectTransform _rootElement;

    [SerializeField, Tooltip("The displacement to do on hide (canvas-unit)")]
    private float _displacement = 20f;
    [SerializeField]
    private bool _shouldBeDisabledAfterHide = true;
    [SerializeField]
    private List<Image> _images = new List<Image>();
    [SerializeField]
    private List<Text> _texts = new List<Text>();

    private Coroutine _animationCoroutine;

    private float _initialOffset;

    /// <summary>
    /// Lets Show and Hide run Awake themselves when they are called before Unity has woken this
    /// component, so the rest height is read first.
    /// </summary>
    private bool _awaken = false;

    public void Awake()
    {
        _initialOffset = _rootElement.anchoredPosition.y;

        _awaken = true;
    }

    public void Show(bool instantaneous = false)
    {
        if (!_awaken)
        {
            Awake();
        }

        if (_animationCoroutine != null)
        {
            StopCoroutine(_animationCoroutine);
        }

        _rootElement.gameObject.SetActive(true);

        // When instantaneous is set, the coroutine starts with elapsed time already at the full
        // duration, so its first step lands on the end state.
        _animationCoroutine = StartCoroutine(RevealCoroutine(instantaneous ? _duration : 0f));
    }

    public void Hide(bool instantaneous = false)
    {
        if (!_awaken)
        {
            Awake();
        }

        if (_animationCoroutine != null)
        {
            StopCoroutine(_animationCoroutine);
        }

        // The element is activated even when hiding, so it is visible while it slides out.
        _rootElement.gameObject.SetActive(true);

        _animationCoroutine = StartCoroutine(HideCoroutine(instantaneous ? _duration : 0f));
    }

    private IEnumerator RevealCoroutine(float initialTime = 0f)
    {
        float progress = 0f;
        float lastTime = Time.timeSinceLevelLoad;
        float elapsedTime = initialTime;

        float startAnchorPosY = _initialOffset + _displacement;
        float endAnchorPosY = _initialOffset;

        do
        {
            float realtimeSinceStartup = Time.timeSinceLevelLoad;
            // Time.timeSinceLevelLoad follows the time scale, so the animation slows or pauses
            // with it.
            elapsedTime += realtimeSinceStartup - lastTime;
            lastTime = realtimeSinceStartup;

            // With the default 0.4 s duration, 0.2 s elapsed gives 0.5 before easing. InverseLerp
            // clamps any time past the duration to 1.
            progress = Easing.Cubic.Out(Mathf.InverseLerp(0, _duration, elapsedTime));

            _rootElement.anchoredPosition = new Vector2(_rootElement.anchoredPosition.x, Mathf.Lerp(startAnchorPosY, endAnchorPosY, progress));

            foreach (var image in _images)
            {
                var color = image.color;
                // Alpha is overwritten with the progress, so any alpha the graphic had beforehand
                // is lost.
                color.a = progress;
                image.color = color;
            }

            foreach (var text in _texts)
            {
                var color = text.color;
                color.a = progress;
                text.color = color;
            }

            // The loop repeats until the eased progress equals exactly 1.
            yield return new WaitForSeconds(1f / 60f);
        } while (progress != 1f);
    }

    private IEnumerator HideCoroutine(float initialTime = 0f)
    {
        float progress = 0f;
        float lastTime = Time.timeSinceLevelLoad;
        float elapsedTime = initialTime;

        float startAnchorPosY = _initialOffset;
        float endAnchorPosY = _initialOffset + _displacement;

        do
        {
            float realtimeSinceStartup = Time.timeSinceLevelLoad;
            elapsedTime += realtimeSinceStartup - lastTime;
            lastTime = realtimeSinceStartup;

            progress = Easing.Cubic.Out(Mathf.InverseLerp(0, _duration, elapsedTime));

            _rootElement.anchoredPosition = new Vector2(_rootElement.anchoredPosition.x, Mathf.Lerp(startAnchorPosY, endAnchorPosY, progress));

            foreach (var image in _images)
            {
                var color = image.color;
                color.a = 1f - progress;
                image.color = color;
            }

            foreach (var text in _texts)
            {
                var color = text.color;
                color.a = 1f - progress;
                text.color = color;
            }

            yield return new WaitForSeconds(1f / 60f);
        } while (progress != 1f);

        // This runs only when the hide coroutine completes, so a hide stopped by a later Show
        // never disables the element.
        if (_shouldBeDisabledAfterHide)
        {
            _rootElement.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        if (_animationCoroutine != null)
        {
            StopCoroutine(_animationCoroutine);
        }
    }
}
