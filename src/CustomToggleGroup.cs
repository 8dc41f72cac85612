/*
 * Caps how many of its toggles can be on at once. It listens to every toggle's Toggled event and
 * keeps a list of those currently on. Turning one on switches off listed toggles until there is
 * room, and turning one off drops it from the list. Start replays each toggle's initial state so
 * the starting set also respects the cap.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CustomToggleGroup : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The maximum number of toggle that can be on at the same time.")]
    private uint _maxToggledOn = 1;
    
    [SerializeField]
    [Tooltip("The toggles handled by this group.")]
    private List<CustomToggle> _customToggles = new List<CustomToggle>();
    
    private List<CustomToggle> _lastTogglesToggled = new List<CustomToggle>();

    private void Start()
    {
        foreach (CustomToggle customToggle in _customToggles)
        {
            customToggle.Toggled.AddListener(on => ToggleToggled(customToggle, on));
        }

        foreach (CustomToggle customToggle in _customToggles)
        {
            ToggleToggled(customToggle, customToggle.IsToggled);
        }
    }

    private void ToggleToggled(CustomToggle customToggle, bool on)
    {
        if (on)
        {
            while (_lastTogglesToggled.Count >= _maxToggledOn && _lastTogglesToggled.Count > 0)
            {
                // Switching the toggle off fires its Toggled event, whose handler removes it from
                // the list, and that removal is what lets this loop end; the most recently added
                // entry goes first.
                _lastTogglesToggled.Last().IsToggled = false;
            }

            if (_maxToggledOn > 0)
            {
                _lastTogglesToggled.Add(customToggle);
            }
            else
            {
                // With a cap of 0 the toggle is turned straight back off.
                customToggle.IsToggled = false;
            }
        }
        else
        {
            _lastTogglesToggled = _lastTogglesToggled.Where(aCustomToggle => aCustomToggle.gameObject != customToggle.gameObject).ToList();
        }
    }
}
