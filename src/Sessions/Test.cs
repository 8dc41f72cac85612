/*
 * Logs each value passed to ToggledOn, with no other effect.
 */
namespace Sessions
{
    using UnityEngine;

    public class Test : MonoBehaviour
    {
        public void ToggledOn(bool on)
        {
            Debug.Log($"Toggled {on}");
        }
    }
}
