using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Links each tab toggle to its content object, showing or hiding the content whenever the toggle's
/// value changes. Content is not set at Awake.
/// </summary>
public class TabManager : MonoBehaviour
{
    [System.Serializable]
    public struct TabContent
    {
        public Toggle Tab;
        public GameObject Content;
    }

    [SerializeField]
    List<TabContent> _tabContents = new List<TabContent>();

    private void Awake()
    {
        foreach (var tabContent in _tabContents)
        {
            // Each iteration captures its own tabContent, so every listener acts on its own
            // content.
            tabContent.Tab.onValueChanged.AddListener((bool on) =>
            {
                tabContent.Content.SetActive(on);
            });
        }
    }
}
