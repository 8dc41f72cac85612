/*
 * Samples the local position of _tracked, with its time since level load, at most about 30 times
 * per second while tracking is on. It also draws the traces in Variables.Records as a before and
 * an after line per direction, split at each list's objective time. Update reads the last record,
 * so BeginTracking must run before tracking takes effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Recorder : MonoBehaviour
{
    [SerializeField] 
    [Tooltip("The object to be tracked (by its localPosition on XY).")]
    private Transform _tracked;
    private bool _tracking;

    private List<LOS.Record> _records = new List<LOS.Record>();
    /// <summary>
    /// Because _maxRecordsPerSeconds is a constant, this initializer can use it; 1/30 gives about
    /// 0.033 s between samples.
    /// </summary>
    private float _minDelayBetweenFrames = 1.0f / _maxRecordsPerSeconds;
    private const int _maxRecordsPerSeconds = 30;

    [Header("Display")]
    [SerializeField]
    [Tooltip("Line renderers for before spawn lines in order of direction enum")]
    private List<LineRenderer> _beforeSpawnRenderers = new List<LineRenderer>();
    [SerializeField]
    [Tooltip("Line renderers for after spawn lines in order of direction enum")]
    private List<LineRenderer> _afterSpawnRenderers = new List<LineRenderer>();


    void Update()
    {
        if (!_tracking) { return; }

        float currentTime = Time.timeSinceLevelLoad;
        // Last() needs at least one record. BeginTracking adds one before setting _tracking, and
        // ClearRecordsAndStop clears tracking together with the records.
        float lastRecordTriggeredTime = _records.Last().time;

        // Sampling follows frame timing, so at 60 fps roughly every second frame is recorded.
        if (currentTime - lastRecordTriggeredTime >= _minDelayBetweenFrames)
        {
            _records.Add(new LOS.Record { position = _tracked.localPosition, time = Time.timeSinceLevelLoad});
        }
    }

    public void BeginTracking(bool clear = false)
    {
        // Without clear, new samples are appended after the existing ones, so several runs
        // accumulate in one list.
        if (clear)
        {
            ClearRecordsAndStop();
        }

        // So all tracks start at the same place
        _records.Add(new LOS.Record { position = _tracked.localPosition, time = Time.timeSinceLevelLoad }); 
        _tracking = true;
    }

    public void StopTracking()
    {
        _tracking = false;
    }

    public void ClearRecordsAndStop() {
        _records.Clear();
        StopTracking();
    }

    public List<LOS.Record> GetRecordsCopy()
    {
        // ToList builds a new list, so later additions or a clear here do not change what the
        // caller holds.
        return _records.Take(_records.Count).ToList();
    }

    public void RenderLines(int direction)
    {
        foreach (var ln in _beforeSpawnRenderers)
        {
            ln.gameObject.SetActive(false);
        }
        foreach (var ln in _afterSpawnRenderers)
        {
            ln.gameObject.SetActive(false);
        }

        // Any negative direction just leaves every line hidden.
        if (direction <= -1) { return; }

        // Directions index both renderer lists, so each list needs an entry for every direction
        // drawn.
        LineRenderer beforeSpawnRenderer = _beforeSpawnRenderers[direction];
        LineRenderer afterSpawnRenderer = _afterSpawnRenderers[direction];       
        
        UpdateLine(direction);

        beforeSpawnRenderer.gameObject.SetActive(true);
        afterSpawnRenderer.gameObject.SetActive(true);
    }

    private void UpdateLine(int direction)
    {
        LineRenderer beforeSpawnRenderer = _beforeSpawnRenderers[direction];
        LineRenderer afterSpawnRenderer = _afterSpawnRenderers[direction];

        // The lines come from Variables.Records for that direction, not from this recorder's
        // samples. RenderAllLines checks the key first; RenderLines does not.
        RecordList records = Variables.Records[(Direction)direction];
        // Records are split at the first one taken at or after objectiveTime. If none qualifies,
        // the whole trace is the before line.
        int splitIdx = records.records.FindIndex(0, records.records.Count, record => record.time >= records.objectiveTime);
        // Example: with times 1.0, 1.1 and 1.2 and objectiveTime 1.05, splitIdx is 1, giving one
        // before point and two after points. With objectiveTime 2, the after line is empty.
        if (splitIdx < 0) splitIdx = records.records.Count;

        var beforeRecords = records.records.Take(splitIdx);
        var afterRecords = records.records.Skip(splitIdx).Take(records.records.Count - splitIdx);


        beforeSpawnRenderer.positionCount = beforeRecords.Count();
        // positionCount is set first so SetPositions fills exactly that many points; z is fixed at
        // 0.
        beforeSpawnRenderer.SetPositions(beforeRecords.Select(record => new Vector3(record.position.x, record.position.y, 0)).ToArray());

        afterSpawnRenderer.positionCount = afterRecords.Count();
        afterSpawnRenderer.SetPositions(afterRecords.Select(record => new Vector3(record.position.x, record.position.y, 0)).ToArray());
    }

    public void RenderAllLines() {
        // Eight directions, indices 0 to 7, are drawn. A direction without records has its lines
        // hidden rather than left showing an older trace.
        for (int directionIdx = 0; directionIdx < 8; directionIdx++) {
            if (Variables.Records.ContainsKey((Direction)directionIdx)) {
                UpdateLine(directionIdx);
                _beforeSpawnRenderers[directionIdx].gameObject.SetActive(true);
                _afterSpawnRenderers[directionIdx].gameObject.SetActive(true);
            }
            else {
                _beforeSpawnRenderers[directionIdx].gameObject.SetActive(false);
                _afterSpawnRenderers[directionIdx].gameObject.SetActive(false);
            }
        }
    }
}
