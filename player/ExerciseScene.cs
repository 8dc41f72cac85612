public static class ExerciseScene
{
    public static void Build() { }
}
