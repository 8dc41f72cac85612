using System.Collections.Generic;

/// <summary>
/// The records of one attempt, with the time at which its objective appeared.
/// </summary>
public class RecordList
{
    public float objectiveTime;
    public List<LOS.Record> records;
}
