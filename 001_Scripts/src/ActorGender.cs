namespace DG.Outspoken
{
    /// <summary>Gender of an <see cref="Actor"/>, read in texts through the "$gender$" special variable</summary>
    public enum ActorGender
    {
        /// <summary>
        /// Actor.gender is serialized, so reordering these members changes what saved values mean.
        /// </summary>
        Male,
        Female,
        Neutral
    }
}
