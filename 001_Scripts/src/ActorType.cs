/*
 * Kinds of actor; Actor.Is compares an actor's type against one of these.
 */
namespace DG.Outspoken
{
    public enum ActorType
    {
        Default
    }
}
