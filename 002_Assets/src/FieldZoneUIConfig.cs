/*
 * Serializable inspector record that ties one pitch zone to a ball anchor and four sprite
 * renderers that show space control in each direction.
 */
using System;
using UnityEngine;


namespace FootballDrama {

    [Serializable]
    public class FieldZoneUICOnfig {
        public PitchState.FieldZone Zone;
        public Transform BallCenter;
        public SpriteRenderer SouthSpaceControlTowardsNorth;
        public SpriteRenderer NorthSpaceControlTowardsNorth;
        public SpriteRenderer SouthSpaceControlTowardsSouth;
        public SpriteRenderer NorthSpaceControlTowardsSouth;
    }

}
