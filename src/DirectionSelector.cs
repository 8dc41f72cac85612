/*
 * Lets the user pick any of eight directions with custom toggles and numbers the picked ones in
 * the order they are to be reached. Each toggle change mirrors its state to the matching Unity
 * ghost toggle, rebuilds Variables.ObjectiveOrder for all directions, fades that direction's order
 * text and raises DirectionChanged; UpdateFromGhost copies state the other way. Disabling caches
 * the user's choice and turns every toggle on, and enabling restores the cached choice. All three
 * lists are read by direction index 0 to 7.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class DirectionSelector : MonoBehaviour
{
    #region Attributes
    
    [SerializeField]
    [Tooltip("The custom toggles for the 8 directions starting from front, and going into clockwise order")]
    private List<CustomToggle> _customToggles = new List<CustomToggle>();
    [SerializeField]
    [Tooltip("The ghost Unity toggle for the GP communication in the same order as the custom toggles.")]
    private List<Toggle> _ghostToggles = new List<Toggle>();
    [SerializeField]
    [Tooltip("The texts used to display the order of each objective in the same order as the custom toggles")]
    private List<Text> _orderTexts = new List<Text>();

    public UnityEvent DirectionChanged;

    /// <summary>
    /// The selection saved while disabled, one entry per toggle in list order.
    /// </summary>
    private List<bool> _togglesCache = new List<bool>();
    #endregion
    
    #region MonoBehaviour
    
    private void Awake()
    {
        for (int directionIdx = 0; directionIdx < _customToggles.Count; directionIdx++)
        {
            // A fresh copy for each iteration, since the lambda would otherwise capture the single
            // loop variable shared by all iterations.
            int currentIndex = directionIdx;
            _customToggles[directionIdx].Toggled.AddListener(on =>
            {
                ToggleToggled(currentIndex, on, false, true);
                
            });
            
            // The starting state is applied without animation and without writing to the ghost
            // toggles.
            ToggleToggled(currentIndex, _customToggles[directionIdx].IsToggled, true, false);
        }
    }

    #endregion
    
    public bool Disabled
    {
        get => _customToggles.First().Disabled;
        set
        {
            // Setting the state it already has would cache the all-on state over the selection.
            if (value == Disabled) return;

            _customToggles.ForEach(customToggle => customToggle.Disabled = value);
            if (value) Cache();
            else Uncache();
        }
    }

    public void UpdateFromGhost()
    {
        for (int directionIdx = 0; directionIdx < 8; directionIdx++)
        {
            // A toggle whose state changes fires Toggled, which writes the same value back to its
            // ghost toggle; unchanged toggles do nothing.
            _customToggles[directionIdx].IsToggled = _ghostToggles[directionIdx].isOn;   
        }
    }

    private void ToggleToggled(int index, bool on, bool instantaneous = false, bool updateGhost = true)
    {
        var animationDuration = instantaneous ? 0f : 0.2f;
        // Every change rebuilds the whole order, since adding or removing one objective can
        // renumber the others.
        RegenerateOrder();
        _orderTexts[index].DOFade(on ? 1f : 0f, animationDuration);
        DirectionChanged.Invoke();

        if (updateGhost)
        {
            _ghostToggles[index].isOn = on;   
        }
    }

    public void RegenerateOrder()
    {
        if (Variables.OrderMode == OrderMode.Random)
        {
            // Each call draws a new random order, so any toggle change reshuffles all numbers.
            // Example: with directions 1, 4 and 6 on and a shuffled line of [2, 0, 1], those
            // indices store 2, 0 and 1 and show "3", "1" and "2".
            int toggledOnCount = _customToggles.Where(customToggle => customToggle.IsToggled).Count();
            
            List<int> orderLine = new List<int>();

            for (int orderIdx = 0; orderIdx < toggledOnCount; orderIdx++)
            {
                orderLine.Add(orderIdx);
            }

            orderLine.Shuffle();

            int remainingTogglesCount = toggledOnCount;
            int directionIdx = 0;

            foreach (CustomToggle customToggle in _customToggles)
            {
                if (customToggle.IsToggled)
                {
                    // toggledOnCount - remainingTogglesCount counts the toggles already numbered,
                    // so the line is read from its start.
                    Variables.ObjectiveOrder[directionIdx] = orderLine[toggledOnCount - remainingTogglesCount];
                    remainingTogglesCount--;
                }
                else
                {
                    Variables.ObjectiveOrder[directionIdx] = null;
                }

                directionIdx++;
            }
        }
        else
        {
            int plus = 0;
            // Clockwise starts at 0 and steps up; any other mode starts at 8 and steps down, and
            // the modulo turns that into 0, 7, 6 … 1. With directions 1, 4 and 6 on, clockwise
            // numbers them 0, 1, 2, while the other way gives 6 → 0, 4 → 1, 1 → 2.
            int directionIdxLoop = Variables.OrderMode == OrderMode.OrderedCW ? 0 : 8;
            int loopStep = Variables.OrderMode == OrderMode.OrderedCW ? 1 : -1;

            for (int directionIdx = 0; directionIdx < 8; directionIdx++)
            {
                int trueDirectionIndex = directionIdxLoop % 8;
                if (_customToggles[trueDirectionIndex].IsToggled)
                {
                    Variables.ObjectiveOrder[trueDirectionIndex] = plus;
                    plus++;
                }
                else
                {
                    Variables.ObjectiveOrder[trueDirectionIndex] = null;
                }

                directionIdxLoop += loopStep;
            }
        }
        
        //Replace all with numbers
        int orderTextIdx = 0;

       foreach (int? orderDir in Variables.ObjectiveOrder)
       {
           Text orderText = _orderTexts[orderTextIdx];

           if (orderDir != null)
           {
               // Stored orders are zero-based, so 1 is added for display; off directions get an
               // empty text.
               orderText.text = $"{orderDir + 1}";
           }
           else
           {
               orderText.text = "";
           }

           orderTextIdx++;
       }
    }

    private int? FindFirstIndex()
    {
        // When direction 0 is on, the run of on toggles that holds it may wrap around from index
        // 7, so the search walks back to the first off toggle and returns the one after it; for
        // example, 6, 7 and 0 on with 5 off returns 6. If all eight are on it returns 0, and if
        // none is on it returns null.
        if (_customToggles[0].IsToggled)
        {
            for (int directionIdxRev = 7; directionIdxRev >= 0; directionIdxRev--)
            {
                if (!_customToggles[directionIdxRev].IsToggled)
                {
                    return (directionIdxRev + 1) % 8;
                }
            }
            return 0;
        }

        for (int directionIdx = 1; directionIdx < 8; directionIdx++)
        {
            if (_customToggles[directionIdx].IsToggled)
            {
                return directionIdx;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns a dictionary that tells which direction is toggled on or not
    /// </summary>
    /// <returns>A dictionary of all directions with their respective toggle state</returns>
    public Dictionary<Direction, bool> GetDirectionToggleState()
    {
        var dict = new Dictionary<Direction, bool>();
        for (int directionIdx = 0; directionIdx < 8; directionIdx++)
        {
            dict.Add((Direction) directionIdx, _customToggles[directionIdx].IsToggled);
        }

        return dict;
    }

    private void CacheAllFalse()
    {
        _togglesCache.Clear();
        
        foreach (CustomToggle customToggle in _customToggles)
        {
            _togglesCache.Add(false);
        }
    }

    private void Cache()
    {
        _togglesCache.Clear();

        foreach (CustomToggle customToggle in _customToggles)
        {
            _togglesCache.Add(customToggle.IsToggled);
            // Each switch fires Toggled, so the ghost toggles and the order follow the all-on
            // state.
            customToggle.IsToggled = true;
        }
    }

    private void Uncache()
    {
        int directionIdx = 0;
        foreach (bool toggleCache in _togglesCache)
        {
            // Restores in list order; each restored change updates ghosts and order as a click
            // would.
            _customToggles[directionIdx].IsToggled = toggleCache;
            directionIdx++;
        }
    }
}
