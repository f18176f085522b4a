/*
 * An empty ScriptableObject type that declares no fields or methods.
 */
using UnityEngine;

namespace FootballDrama
{
    public class OpponentAIConfig : ScriptableObject
    {
    }
}
