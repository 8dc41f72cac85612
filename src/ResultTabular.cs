/*
 * Fills a results table built from child objects: rows are the direct children tagged "Row", cells
 * are a row's children tagged "Column", both in hierarchy order. A row is picked by the Direction
 * value used as an index, and a cell by its ResultSection position, so the hierarchy must keep
 * both orders.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResultTabular : MonoBehaviour
{
  /// <summary>
  /// Cell positions within a row; the declaration order must match the order of the Column-tagged
  /// children.
  /// </summary>
  private enum ResultSection
  {
    ReactionTime,
    MeanVelocity,
    EPE,
    MaxE,
    DCL
  }
  public void ResetRow(Direction direction)
  {
    var row = GetRowFor(direction);
    ForEachCellAt(row, transform =>
    {
      transform.GetComponent<Text>().text = "-";
    });
  }

  public void SetRow(Direction direction, LOS.Result result)
  {
    var row = GetRowFor(direction);
    GetCellAt(row, ResultSection.ReactionTime).GetComponent<Text>().text = $"{result.reactionTime:F2}";
    GetCellAt(row, ResultSection.MeanVelocity).GetComponent<Text>().text = $"{result.meanVelocity:F2}";
    // Excursions and control arrive as fractions and are shown as rounded percents, e.g. 0.874
    // becomes 87.4, then "87".
    GetCellAt(row, ResultSection.EPE).GetComponent<Text>().text = $"{Mathf.Round(result.endExcursion * 100.0f):F0}";
    GetCellAt(row, ResultSection.MaxE).GetComponent<Text>().text = $"{Mathf.Round(result.maxExcursion * 100.0f):F0}";
    GetCellAt(row, ResultSection.DCL).GetComponent<Text>().text = $"{Mathf.Round(result.directionalControl * 100.0f):F0}";
  }

  private void ForEachCellAt(Transform row, Action<Transform> proc)
  {
    GetColumns(row).ForEach(proc);
  }

  private Transform GetCellAt(Direction direction, ResultSection section)
  {
    return GetCellAt(GetRowFor(direction), section);
  }

  private Transform GetCellAt(Transform row, ResultSection section)
  {
    return GetColumns(row)[(int)section];
  }

  private Transform GetRowFor(Direction direction)
  {
    return GetRows()[(int)direction];
  }

  /// <summary>
  /// Both lists are rebuilt on every call; an index past their count throws
  /// ArgumentOutOfRangeException.
  /// </summary>
  private List<Transform> GetRows()
  {
    var rows = new List<Transform>();
    foreach (Transform child in transform)
    {
      if (child.CompareTag("Row"))
        rows.Add(child);
    }
    return rows;
  }

  private List<Transform> GetColumns(Transform row)
  {
    var cols = new List<Transform>();
    foreach (Transform child in row)
    {
      if (child.CompareTag("Column"))
        cols.Add(child);
    }
    return cols;
  }
}
