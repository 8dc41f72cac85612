/*
 * Holds process-wide static settings that other code reads and writes, with defaults for
 * per-direction reach, objective order, patient size, records and feature flags.
 */
using System.Linq;
using System.Collections.Generic;

public static class Variables
{
    // The amount of forward-reach in meter the patient has for each direction
    public static Dictionary<Direction, float> TheoryReachable = new Dictionary<Direction, float>
                                                                  {
                                                                      {Direction.Front, 8},
                                                                      {Direction.Right, 8},
                                                                      {Direction.Back, 4.5f},
                                                                      {Direction.Left, 8}
                                                                  };

    /// <summary>
    /// Computed once when the class is first initialized, 8 with these defaults; later changes to
    /// TheoryReachable do not update it.
    /// </summary>
    public static float MaxTheoryReachable = TheoryReachable.Values.Max();

    public static OrderMode OrderMode = OrderMode.OrderedCW;
    /// <summary>
    /// Eight nullable entries, 0 through 7, in ascending order by default.
    /// </summary>
    public static int?[] ObjectiveOrder = new int?[]{0,1,2,3,4,5,6,7}; 

    public static float PatientHeight = 180.0f; //in cm
    public static Dictionary<Direction,RecordList> Records = new Dictionary<Direction,RecordList>(); // For autovalidate

    public static bool Autovalidate = false;
    public static bool GamepadOverride = false;
    public static bool ManualReactionTimeSelection = false;

    public static int age = -1; // reaction time default value -1
    public static int taille = 165;
}
