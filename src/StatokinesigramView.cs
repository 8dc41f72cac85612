/*
 * Shows a still snapshot of a render texture and refreshes it on demand. A render hides the listed
 * objects, shows a loading object and switches the moves view to all directions. After two frames
 * it copies the texture with transparency whitened into the RawImage, then puts the view and the
 * objects back. NeedUpdate marks the snapshot stale, so the next Display(true) renders again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StatokinesigramView : MonoBehaviour
{
    [SerializeField]
    private RenderTexture _renderTexture;
    [SerializeField]
    private RawImage _textureContainer;
    [SerializeField]
    private GameObject _loadingObject;
    [SerializeField]
    private CircleButtons _circleButtons;
    [SerializeField]
    private List<GameObject> _goToDisableOnRender;

    [System.NonSerialized]
    public bool NeedUpdate = true;

    private Coroutine _updateDisplayCoroutine;
    // What a running render changed, for undoing it when the view is hidden before it ends.
    private List<GameObject> _goToEnableOnRenderEnd = new List<GameObject>();
    private int _previousDirection;

    public void CheckIfNeedToBeUpdated()
    {
        if (gameObject.activeSelf)
        {
            // Display(true) renders only when NeedUpdate is set, so a view whose snapshot is
            // current just stays shown.
            Display(true);
        }
    }

    public void Display(bool on)
    {
        Debug.Log($"NeedUpdate = {NeedUpdate}, on = {on}, updateDisplayCoroutine = {_updateDisplayCoroutine != null}");

        if (NeedUpdate && on)
        {
            UpdateDisplay();
        }

        if (!on && _updateDisplayCoroutine != null)
        {
            // Hiding stops the render: what it changed is put back, and the next showing renders.
            StopCoroutine(_updateDisplayCoroutine);
            _updateDisplayCoroutine = null;
            NeedUpdate = true;
            _loadingObject.SetActive(false);
            // _previousDirection was saved by the interrupted render, so the moves view returns to
            // the direction it had before that render.
            _circleButtons.SetSelectedDirection(_previousDirection);
            _goToEnableOnRenderEnd.ForEach(goToEnable => goToEnable.SetActive(true));
        }

        gameObject.SetActive(on);
    }

    public void UpdateDisplay()
    {
        gameObject.SetActive(true);
        NeedUpdate = false;

        // A render already running is not restarted, though NeedUpdate is still cleared.
        if (_updateDisplayCoroutine == null)
        {
            _updateDisplayCoroutine = StartCoroutine(UpdateDisplay_Coroutine());
        }
    }


    private IEnumerator UpdateDisplay_Coroutine()
    {
        // A fresh list for each render means a cancelled render re-enables only what it disabled
        // itself.
        _goToEnableOnRenderEnd = new List<GameObject>();

        foreach (var goToDisable in _goToDisableOnRender)
        {
            if (goToDisable.activeSelf)
            {
                _goToEnableOnRenderEnd.Add(goToDisable);
                goToDisable.SetActive(false);
            }
        }

        _textureContainer.gameObject.SetActive(false); // hide until ready

        _loadingObject.SetActive(true); // show loading

        // save needed info about the current moves UI state
        _previousDirection = _circleButtons.direction;

        _circleButtons.ToggleAllDirection(true, true);

        //wait until renderTexture is updated
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // renderTexture is updated
        Texture2D extractTexture2D = TextureUtilities.ExtractTexture2DFromRenderTexture(_renderTexture);

        extractTexture2D.ApplyPixelOperation(PixelOperation.WhitenTransparency);

        // The snapshot before is replaced, so it is released.
        Destroy(_textureContainer.texture);
        _textureContainer.texture = extractTexture2D;

        _circleButtons.SetSelectedDirection(_previousDirection);

        _textureContainer.gameObject.SetActive(true);

        _loadingObject.SetActive(false);


        _updateDisplayCoroutine = null;

        foreach (var goToEnable in _goToEnableOnRenderEnd)
        {
            goToEnable.SetActive(true);
        }
    }
}
