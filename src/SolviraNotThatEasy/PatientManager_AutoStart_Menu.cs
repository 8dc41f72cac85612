/*
 * When the autostart argument was given, waits until the start button is active, then clicks it
 * once after three end-of-frame waits. The object's Image is shown in Awake and hidden in Start
 * when autostart is not asked for.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SolviraNotThatEasy
{

    public class PatientManager_AutoStart_Menu : MonoBehaviour
    {
        public bool debug_simulateGPv3Args;
        public Button startButton;
        bool _autoStartNeeded;
        bool autostarted = false;
        Image _autoStartImage;
        void Awake()
        {
            // The Image is optional, and both null checks let the object have none.
            _autoStartImage = GetComponent<Image>();
            if (_autoStartImage != null)
            {
                _autoStartImage.enabled = true;
            }
        }

        void Start()
        {
            _autoStartNeeded = CommandLineArgs.Contains("autostart");
            if(_autoStartNeeded) {
                Debug.Log("[GPV3] Menu : AutoStart needed");
            } else {
                if (_autoStartImage != null)
                {
                    _autoStartImage.enabled = false;
                }
            }
        }

        private void Update()
        {
            if (_autoStartNeeded && startButton && startButton.gameObject.activeInHierarchy && !autostarted)
            {
                // The flag is set before the coroutine starts, so frames during the wait do not
                // start another one.
                autostarted = true;
                StartCoroutine(ChangeSceneAfterFrame());
                Debug.Log("[GPV3] Menu : AutoStart triggered");
            }
        }

        IEnumerator ChangeSceneAfterFrame()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            startButton.onClick.Invoke();
        }
    }
}
