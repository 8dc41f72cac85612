using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LOS
{
    /// <summary>
    /// Computes the result of one attempt from its records, the time its objective appeared and the
    /// objective's position, whose distance from the centre is 100 % of the patient's limit.
    /// </summary>
    public class Computer
    {
        public enum ResultState
        {
            Success,
            NoCenterExit,
            UnknownError,
            Fall
        }

        private readonly List<Record> _records;
        private readonly float _objectiveTime;
        private readonly Vector2 _objective;
        /// <summary>
        /// Velocity of each record from the one before it, by record index (0 for the first record).
        /// </summary>
        private readonly float[] _velocities;
        private readonly List<VelocityRecord> _velocityRecords = new List<VelocityRecord>();

        /// <summary>
        /// The highest velocity before the objective appeared: the patient's sway at rest.
        /// </summary>
        public float restMaxVelocity { get; private set; }

        public Result result { get; private set; }

        public Computer(List<Record> records, float objectiveTime, Vector3 objectivePosition, float patientHeight)
        {
            _records = records;
            _objectiveTime = objectiveTime;
            _objective = objectivePosition;
            _velocities = new float[records.Count];
            for (int i = 1; i < records.Count; i++)
            {
                float deltaTime = records[i].time - records[i - 1].time;
                if (deltaTime <= 0)
                    continue;
                _velocities[i] = (records[i].position - records[i - 1].position).magnitude * Variables.MaxTheoryReachable / deltaTime;
                _velocityRecords.Add(new VelocityRecord { time = records[i].time, velocity = _velocities[i] });
            }
            restMaxVelocity = GetBeforeObjectiveVelocityRecords().Select(r => r.velocity).DefaultIfEmpty(0).Max();
        }

        public List<VelocityRecord> GetBeforeObjectiveVelocityRecords() => _velocityRecords.Where(r => r.time < _objectiveTime).ToList();

        public List<VelocityRecord> GetAfterObjectiveVelocityRecords() => _velocityRecords.Where(r => r.time >= _objectiveTime).ToList();

        /// <summary>
        /// The times since the objective appeared, in time order, at which the velocity rises above the rest
        /// velocity.
        /// </summary>
        public List<float> ComputeReactionTimeCandidates()
        {
            var candidates = new List<float>();
            float previous = 0;
            foreach (VelocityRecord record in GetAfterObjectiveVelocityRecords())
            {
                if (record.velocity > restMaxVelocity && previous <= restMaxVelocity)
                    candidates.Add(record.time - _objectiveTime);
                previous = record.velocity;
            }
            return candidates;
        }

        /// <summary>
        /// Success promises at least one reaction time candidate.
        /// </summary>
        public ResultState AreRecordsReadyForComputation(Circle2D centerCircle)
        {
            List<Record> afterObjective = _records.Where(r => r.time >= _objectiveTime).ToList();
            if (_velocityRecords.Count == 0 || afterObjective.Count == 0)
                return ResultState.UnknownError;
            if (afterObjective.All(r => centerCircle.Contains(r.position)))
                return ResultState.NoCenterExit;
            if (ComputeReactionTimeCandidates().Count == 0)
                return ResultState.UnknownError;
            return ResultState.Success;
        }

        /// <summary>
        /// The movement starts at the objective time plus the reaction time, and ends where the velocity
        /// next falls back to the rest velocity (or at the last record).
        /// </summary>
        public ResultState SetReactionTime(float reactionTime)
        {
            float startTime = _objectiveTime + reactionTime;
            int start = _records.FindIndex(r => r.time >= startTime - 1e-4f);
            if (reactionTime < 0 || start < 0)
                return ResultState.UnknownError;

            int end = _records.Count - 1;
            for (int i = start + 1; i < _records.Count; i++)
            {
                if (_velocities[i] <= restMaxVelocity)
                {
                    end = i - 1;
                    break;
                }
            }

            float toward = 0, extraneous = 0, velocitySum = 0;
            int velocityCount = 0;
            Vector2 objectiveDirection = _objective.normalized;
            for (int i = Mathf.Max(start, 1); i <= end; i++)
            {
                Vector2 move = _records[i].position - _records[i - 1].position;
                float along = Vector2.Dot(move, objectiveDirection);
                toward += Mathf.Max(along, 0);
                extraneous += Mathf.Max(-along, 0) + Mathf.Abs(move.x * objectiveDirection.y - move.y * objectiveDirection.x);
                velocitySum += _velocities[i];
                velocityCount++;
            }

            result = new Result
            {
                reactionTime = reactionTime,
                meanVelocity = velocityCount > 0 ? velocitySum / velocityCount : 0,
                endExcursion = Progress(_records[end].position),
                maxExcursion = _records.Skip(start).Max(r => Progress(r.position)),
                directionalControl = toward > 0 ? (toward - extraneous) / toward : 0
            };
            return ResultState.Success;
        }

        /// <summary>
        /// The progress of a position toward the objective, 1 at the objective's distance.
        /// </summary>
        private float Progress(Vector2 position) => Vector2.Dot(position, _objective) / _objective.sqrMagnitude;
    }
}
