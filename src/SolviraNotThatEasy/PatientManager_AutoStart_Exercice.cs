/*
 * When the autostart argument was given, presses the start button exactly once, on the first frame
 * it is set and active in the hierarchy; polling in Update allows the button to become active
 * after Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolviraNotThatEasy
{
    public class PatientManager_AutoStart_Exercice : MonoBehaviour
    {
        public Button startButton;
        private bool _autoStartNeeded;
        private bool _alreadyStart = false;

        void Start()
        {
            _autoStartNeeded = CommandLineArgs.Contains("autostart");
            if(_autoStartNeeded)
            {
                Debug.Log("[GPV3] Exercice : AutoStart needed");
            }
        }

        private void Update()
        {
            if (_autoStartNeeded && !_alreadyStart && startButton && startButton.gameObject.activeInHierarchy)
            {
                startButton.onClick.Invoke();
                Debug.Log("[GPV3] Exercice : AutoStart triggered");
                _alreadyStart = true;
            }
        }
    }
}
