/*
 * Serializable record pairing an actor name and a position with that actor's list of config lines.
 */
using System;
using System.Collections.Generic;
using DG.DeInspektor.Attributes;
using UnityEngine;

namespace FootballDrama
{

    [Serializable]
    public class FieldActorData
    {
        public string FieldActorName;
        public Vector3 PositionForJson;

        [DeHeader("Computed", "000000FF", "C7B299FF", FontStyle.Bold, 11)]
        public List<FieldActor.FieldActorConfigLine> Lines = new List<FieldActor.FieldActorConfigLine>();
    }
}
