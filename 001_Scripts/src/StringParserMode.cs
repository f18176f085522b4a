namespace DG.Outspoken
{
    /// <summary>How statements inside a text are evaluated</summary>
    public enum StringParserMode
    {
        /// <summary>Conditions are evaluated and assignments are applied</summary>
        Default = 0,
        /// <summary>Conditions are evaluated, assignments are not applied</summary>
        IgnoreAssignments = 1,
        /// <summary>Assignments are applied, conditions are ignored</summary>
        IgnoreConditions = 2
    }
}
