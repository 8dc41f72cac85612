/*
 * Builds made-up attempt records and checks what LOS.Computer derives from them: whether the
 * records are ready, the reaction time candidates, and the resulting excursions, directional
 * control and mean velocity. Attempt samples a progress function every 1/30 s and places each
 * position along Objective at that fraction. Compute always creates the computer and runs its
 * readiness check with a 0.15 centre circle before anything else is asked. The tests then take a
 * candidate, pass it to SetReactionTime and read computer.result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LOS;
using UnityEngine;
using Xunit;
using Record = LOS.Record;

/// <summary>LOS.Computer on made-up attempts: records every 1/30 s, the objective appearing at 1 s.</summary>
public class ComputerTests
{
    /// <summary>
    /// The time at which the objective appears in the records; Attempt subtracts it so that
    /// progress functions receive time relative to the objective, negative before it.
    /// </summary>
    private const float ObjectiveTime = 1f;
    /// <summary>
    /// A unit vector straight ahead, so a record's y is the fraction of the objective reached and
    /// 0.8 means 80 %.
    /// </summary>
    private static readonly Vector2 Objective = new Vector2(0, 1);

    /// <summary>The records of an attempt whose position at each time (since the objective appeared) is given.</summary>
    private static List<Record> Attempt(Func<float, float> progress, float duration = 4f) =>
        Enumerable.Range(0, (int)((ObjectiveTime + duration) * 30) + 1)
            .Select(i => new Record { time = i / 30f, position = Objective * progress(i / 30f - ObjectiveTime) })
            .ToList();

    /// <summary>Still until 0.5 s, then to 80 % in 1 s, then to the given points.</summary>
    private static float Move(float t) => t < 0.5f ? 0 : t < 1.5f ? 0.8f * (t - 0.5f) : 0.8f;

    /// <summary>
    /// The tests call the constructor, then the readiness check, then
    /// ComputeReactionTimeCandidates, then SetReactionTime, in that order.
    /// </summary>
    private static Computer Compute(List<Record> records, out Computer.ResultState state)
    {
        var computer = new Computer(records, ObjectiveTime, Objective, 180);
        // The centre has radius 0.15, so an attempt that holds at 0.1 never leaves it, while
        // Move's 0.8 does.
        state = computer.AreRecordsReadyForComputation(new Circle2D(Vector2.zero, 0.15f));
        return computer;
    }

    [Fact]
    public void StraightMoveGivesTheReactionTimeExcursionsAndFullControl()
    {
        Computer computer = Compute(Attempt(Move), out var state);
        Assert.Equal(Computer.ResultState.Success, state);
        // Move stays still until 0.5 s and then rises steadily, so exactly one candidate is
        // expected.
        float reactionTime = computer.ComputeReactionTimeCandidates().Single();
        // The candidate may fall on the first moving sample, one 1/30 s step after 0.5 s; the
        // extra 1e-4 absorbs float rounding.
        Assert.InRange(reactionTime, 0.5f, 0.5f + 1 / 30f + 1e-4f);
        Assert.Equal(Computer.ResultState.Success, computer.SetReactionTime(reactionTime));
        Result result = computer.result;
        Assert.Equal(reactionTime, result.reactionTime);
        Assert.Equal(0.8f, result.endExcursion, 3);
        Assert.Equal(0.8f, result.maxExcursion, 3);
        Assert.Equal(1f, result.directionalControl, 3);
        // A steady move reaching 0.8 of the objective is expected to give a mean velocity of 0.8
        // times Variables.MaxTheoryReachable.
        Assert.Equal(0.8f * Variables.MaxTheoryReachable, result.meanVelocity, 2);
    }

    [Fact]
    public void OvershootEndsWhereTheMovementStopsAndAFurtherPushRaisesOnlyTheMaximum()
    {
        // To 90 %, held, back to 70 %, held, then a push to 110 %.
        float Path(float t) => t < 0.5f ? 0 : t < 1.4f ? (t - 0.5f) : t < 2f ? 0.9f : t < 2.2f ? 0.9f - (t - 2f) : t < 2.8f ? 0.7f : t < 3.2f ? 0.7f + (t - 2.8f) : 1.1f;
        Computer computer = Compute(Attempt(Path), out var state);
        Assert.Equal(Computer.ResultState.Success, state);
        List<float> candidates = computer.ComputeReactionTimeCandidates();
        // The path has two rises and one fall after the objective, and three candidates are
        // expected in ascending time order.
        Assert.Equal(3, candidates.Count);
        Assert.True(candidates.SequenceEqual(candidates.OrderBy(c => c)));
        computer.SetReactionTime(candidates[0]);
        // The end excursion is the 0.9 where the first move stops; neither the later 0.7 hold nor
        // the 1.1 push changes it.
        Assert.Equal(0.9f, computer.result.endExcursion, 3);
        Assert.Equal(1.1f, computer.result.maxExcursion, 3);
    }

    [Fact]
    public void MovementAcrossTheObjectiveLowersDirectionalControl()
    {
        var records = Attempt(t => 0);
        // From record 45, which is 0.5 s after the objective, the position grows along the
        // diagonal and reaches full size at record 59: (59 - 44) / 15 = 1.
        for (int i = 45; i < records.Count; i++)
            records[i] = new Record { time = records[i].time, position = new Vector2(0.5f, 0.5f) * Math.Min(1, (i - 44) / 15f) };
        Computer computer = Compute(records, out _);
        computer.SetReactionTime(computer.ComputeReactionTimeCandidates()[0]);
        Assert.Equal(0f, computer.result.directionalControl, 3);
    }

    [Fact]
    public void AnAttemptThatStaysInTheCentreIsNoCenterExit()
    {
        // The 0.1 hold stays inside the 0.15 centre.
        Compute(Attempt(t => t < 0.5f ? 0 : 0.1f), out var state);
        Assert.Equal(Computer.ResultState.NoCenterExit, state);
    }

    [Fact]
    public void RecordsThatCannotGiveAResultAreUnknownError()
    {
        // Only records from before the objective, then a single record: neither can give a result.
        Compute(Attempt(Move).Where(r => r.time < ObjectiveTime).ToList(), out var noneAfter);
        Assert.Equal(Computer.ResultState.UnknownError, noneAfter);
        Compute(Attempt(Move).Take(1).ToList(), out var tooFew);
        Assert.Equal(Computer.ResultState.UnknownError, tooFew);
        // Out of the centre before the objective appeared, and never faster than that afterwards: no candidate.
        var records = Attempt(t => t < -0.5f ? 0 : 0.5f);
        Compute(records, out var noCandidate);
        Assert.Equal(Computer.ResultState.UnknownError, noCandidate);
        // The records end at 5 s (objective at 1 s plus 4 s), so a reaction time of 10 s lies past
        // all of them.
        Computer computer = Compute(Attempt(Move), out _);
        Assert.Equal(Computer.ResultState.UnknownError, computer.SetReactionTime(10f));
    }

    [Fact]
    public void SwayBeforeTheObjectiveSetsTheRestVelocity()
    {
        // A small sway before the objective: moves slower than it are not reaction time candidates.
        var records = Attempt(t => t < 0 ? 0.01f * (float)Math.Sin(t * 20) : t < 0.3f ? 0.002f * t : Move(t));
        // Before the objective the sway of amplitude 0.01 at 20 rad/s moves at up to 0.2 per
        // second. The creep after it moves at 0.002 per second and stays under that rest velocity.
        // Move's 0.8 per second from 0.5 s exceeds it.
        Computer computer = Compute(records, out _);
        Assert.True(computer.restMaxVelocity > 0);
        // The velocity records are split at ObjectiveTime: earlier ones before it, the rest at or
        // after it.
        Assert.All(computer.GetBeforeObjectiveVelocityRecords(), r => Assert.True(r.time < ObjectiveTime));
        Assert.All(computer.GetAfterObjectiveVelocityRecords(), r => Assert.True(r.time >= ObjectiveTime));
        Assert.InRange(computer.ComputeReactionTimeCandidates().First(), 0.49f, 0.54f);
    }
}
