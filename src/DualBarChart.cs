/*
 * A bar chart whose bars use one of two prefabs, depending on whether their value falls below the
 * reference chart's value at the same index. It renders again whenever the reference chart reports
 * a change, and it unsubscribes when destroyed.
 */
using UnityEngine;

public class DualBarChart : BarChart
{
    [Header("Dual Bar Chart specific settings")]
    [SerializeField] private BarChart _referenceChart;
    [SerializeField] private Bar _aboveRefererenceBar;
    [SerializeField] private Bar _belowRefererenceBar;

    private int _barIdx;
    // Start is called before the first frame update
    protected void Start()
    {
        UpdateRendering();
        _referenceChart.OnValueChange.AddListener(ReferenceGraphChanged);
    }

    private void OnDestroy()
    {
        // The reference chart may outlive this one.
        _referenceChart.OnValueChange.RemoveListener(ReferenceGraphChanged);
    }

    private void ReferenceGraphChanged(BarChart _ref)
    {
        UpdateRendering();   
    }

    protected override void UpdateRendering()
    {
        base.UpdateRendering();
        // Each GetBarPrefab call reads the value pair at _barIdx and advances it; resetting here,
        // after base rendering, makes the next calls start again at index 0.
        _barIdx = 0;
    }

    protected override Bar GetBarPrefab()
    {
        float refValue = _referenceChart.GetValueAt(_barIdx);
        float actualValue = this.GetValueAt(_barIdx);
        _barIdx++;
        // Ties count as above: equal values give the above prefab, while 3 against a reference of
        // 5 gives the below one.
        if (actualValue < refValue)
        {
            return _belowRefererenceBar;
        }

        return _aboveRefererenceBar;
    }
}
