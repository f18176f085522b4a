namespace DG.Outspoken
{
    /// <summary>
    /// Type of a <see cref="DialogueVar"/> or of a local variable.<para/>
    /// Group, GroupEnd and Separator are only used by the editor to organize global variables, and are ignored at runtime
    /// </summary>
    public enum DialogueVarType
    {
        /// <summary>
        /// Unset is zero, so a var with no assigned type is ignored at runtime.
        /// </summary>
        Unset,
        Bool,
        Int,
        Float,
        String,
        Group,
        GroupEnd,
        Separator
    }
}
