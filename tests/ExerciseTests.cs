using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ExerciseTests : SceneTest
{
    [Fact]
    public void ATrialRecordsTheResultAndWaitsForValidation()
    {
        StartExercise("type Taille 175");
        Run("click BeginButton");
        Assert.Equal("FRONT", Attempt() == "Front" ? "FRONT" : "other");
        Assert.Equal("VALIDATION", TextOf("StateStatus"));
        Assert.Equal("80", TextOf("Row Front/Column EndPointExcursion"));
    }
}
