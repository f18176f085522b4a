/*
 * Declares an empty Unity component, so attaching it adds no behaviour.
 */
using OL;
using UnityEngine;

namespace FootballDrama
{
    public class CardTypeTester : MonoBehaviour
    {}
}
