/*
 * Models a pitch of nine zones in three rows (north, midfield and south) and tracks the ball's
 * current and previous zone. Static helpers map each zone to a fixed point, mirror a zone through
 * the centre, step one zone in a chosen direction, and pick a weighted random destination.
 * GetRandomZone uses the Position distances so that nearer zones are more likely. An instance
 * holds only the two positions, and SetCurrentPosition shifts current into previous before it
 * overwrites current.
 */
using System;


namespace FootballDrama {
    public class PitchState {

        public enum FieldZone {

            NORTH_CENTRE,

            NORTH_EAST,
            NORTH_WEST, 

            MIDFIELD_NORTH, 
            MIDFIELD_MIDFIELD, 
            MIDFIELD_SOUTH,

            SOUTH_EAST,
            SOUTH_WEST,      

            SOUTH_CENTRE,
        }

        /// <summary>
        /// Cached array of all zones in declaration order. GetRandomZone iterates it, so
        /// declaration order sets the order of the dice ranges.
        /// </summary>
        public static FieldZone[] FieldZones = (FieldZone[])Enum.GetValues(typeof(FieldZone));

        FieldZone previousPosition = FieldZone.MIDFIELD_MIDFIELD;
        FieldZone currentPosition = FieldZone.MIDFIELD_MIDFIELD;

        /// <summary>
        /// The zone is set through SetCurrentPosition, so a new instance has previous at
        /// MIDFIELD_MIDFIELD and current at the given zone.
        /// </summary>
        public PitchState(bool isCalcHome, FieldZone position) {
            this.SetCurrentPosition(position);
        }

        public FieldZone CurrentPosition() {
            return this.currentPosition;
        }

        public FieldZone PreviousPosition() {
            return this.previousPosition;
        }

        /// <summary>
        /// Previous must be copied before current is overwritten. Setting the same zone twice makes
        /// both positions equal.
        /// </summary>
        public void SetCurrentPosition(FieldZone newZone) {
            this.previousPosition = this.currentPosition;
            this.currentPosition = newZone;
        }

        /// <summary>
        /// North rows have positive Y and south rows negative Y; east zones have negative X and
        /// west zones positive X. Any value outside these cases falls back to the origin.
        /// </summary>
        public static OL.Point Position(FieldZone zone) {
            switch (zone) {
                case FieldZone.NORTH_CENTRE:
                    return new OL.Point(0, 20);
                case FieldZone.NORTH_EAST:
                    return new OL.Point(-5, 15);
                case FieldZone.NORTH_WEST:
                    return new OL.Point(5, 15);

                case FieldZone.MIDFIELD_NORTH:
                    return new OL.Point(0, 10);
                case FieldZone.MIDFIELD_MIDFIELD:
                    return new OL.Point(0, 0);
                case FieldZone.MIDFIELD_SOUTH:
                    return new OL.Point(0, -10);

                case FieldZone.SOUTH_CENTRE:
                    return new OL.Point(0, -20);
                case FieldZone.SOUTH_EAST:
                    return new OL.Point(-5, -15);
                case FieldZone.SOUTH_WEST:
                    return new OL.Point(5, -15);

                default:
                    return new OL.Point(0, 0);
            }
        }

        /// <summary>
        /// Point reflection through the centre: north and south swap and so do east and west, so
        /// NORTH_EAST maps to SOUTH_WEST, matching negated Position coordinates.
        /// </summary>
        public static FieldZone SimmetricZone(FieldZone zone) {
            switch (zone) {
                case FieldZone.NORTH_CENTRE:
                    return FieldZone.SOUTH_CENTRE;
                case FieldZone.NORTH_EAST:
                    return FieldZone.SOUTH_WEST;
                case FieldZone.NORTH_WEST:
                    return FieldZone.SOUTH_EAST;

                case FieldZone.MIDFIELD_NORTH:
                    return FieldZone.MIDFIELD_SOUTH;
                case FieldZone.MIDFIELD_MIDFIELD:
                    return FieldZone.MIDFIELD_MIDFIELD;
                case FieldZone.MIDFIELD_SOUTH:
                    return FieldZone.MIDFIELD_NORTH;

                case FieldZone.SOUTH_CENTRE:
                    return FieldZone.NORTH_CENTRE;
                case FieldZone.SOUTH_EAST:
                    return FieldZone.NORTH_WEST;
                case FieldZone.SOUTH_WEST:
                    return FieldZone.NORTH_EAST;

                default:
                    return FieldZone.MIDFIELD_MIDFIELD;
            }
        }

        public static bool IsMidfieldZone(FieldZone zone) {
            return zone == FieldZone.MIDFIELD_SOUTH || zone == FieldZone.MIDFIELD_MIDFIELD || zone == FieldZone.MIDFIELD_NORTH;
        }

        /// <summary>
        /// Moves one row in the given direction. Wings fold into their centre zone or into
        /// midfield. Leaving MIDFIELD_SOUTH southward or MIDFIELD_NORTH northward picks one of
        /// three end zones with equal chance. NORTH_CENTRE and SOUTH_CENTRE return the adjacent
        /// midfield zone whatever the direction.
        /// </summary>
        public static FieldZone GetNextZoneForward(FieldZone from, bool towardsNorth) {
            switch (from) {
                //from south
                case FieldZone.SOUTH_CENTRE:
                    return FieldZone.MIDFIELD_SOUTH;
                case FieldZone.SOUTH_EAST:
                    return towardsNorth ? FieldZone.MIDFIELD_SOUTH : FieldZone.SOUTH_CENTRE;
                case FieldZone.SOUTH_WEST:
                    return towardsNorth ? FieldZone.MIDFIELD_SOUTH : FieldZone.SOUTH_CENTRE;


                //to midfield
                case FieldZone.MIDFIELD_SOUTH:
                    if (towardsNorth) return FieldZone.MIDFIELD_MIDFIELD;
                    // The integer overload excludes the maximum, so rnd is 0, 1 or 2 and the inner
                    // switch always returns.
                    int rnd = UnityEngine.Random.Range(0, 3);
                    switch (rnd) {
                        case 0:
                            return FieldZone.SOUTH_EAST;
                        case 1:
                            return FieldZone.SOUTH_CENTRE;
                        case 2:
                            return FieldZone.SOUTH_WEST;
                    }
                    break;
                case FieldZone.MIDFIELD_MIDFIELD:
                    return towardsNorth ? FieldZone.MIDFIELD_NORTH : FieldZone.MIDFIELD_SOUTH;
                case FieldZone.MIDFIELD_NORTH:
                    if (!towardsNorth) return FieldZone.MIDFIELD_MIDFIELD;
                    int rnd2 = UnityEngine.Random.Range(0, 3);
                    switch (rnd2) {
                        case 0:
                            return FieldZone.NORTH_EAST;
                        case 1:
                            return FieldZone.NORTH_CENTRE;
                        case 2:
                            return FieldZone.NORTH_WEST;
                    }
                    break;

                //from north
                case FieldZone.NORTH_EAST:
                    return towardsNorth ? FieldZone.NORTH_CENTRE : FieldZone.MIDFIELD_NORTH;
                case FieldZone.NORTH_WEST:
                    return towardsNorth ? FieldZone.NORTH_CENTRE : FieldZone.MIDFIELD_NORTH;
                case FieldZone.NORTH_CENTRE:
                    return FieldZone.MIDFIELD_NORTH;
            }

            // Reached only for a value outside the enum, because every named zone returns above.
            throw new Exception("GetNextZoneForward impossible move " + from + " n:" + towardsNorth);
        }

        /// <summary>
        /// Gives each candidate zone a consecutive, inclusive integer range sized by a weight that
        /// falls with distance, then rolls once over all ranges. Example: a zone at distance 10
        /// gets 50-10=40, which is boosted to 60; at distance 20 it gets 30, unchanged; at distance
        /// 30 it gets 20, which is halved to 10.
        /// </summary>
        public static FieldZone GetRandomZone(FieldZone from, bool directed, bool towardsNorth) {
            int cnt = 1;
            var rngMap = new System.Collections.Generic.Dictionary<FieldZone, int[]>();
            var fromPos = Position(from);
            int dieRoll;
            foreach (var z in FieldZones) {
                if (z == from) continue;
                var zPos = Position(z);
                if (directed) {
                    // When the move is directed, the centre end zones at Y ±20 count as ±15, level
                    // with their wings. So a wing can still reach its row's centre zone, and a
                    // centre zone can reach its wings.
                    var wPos = zPos.Y == 20 ? 15 : zPos.Y == -20 ? -15 : zPos.Y;
                    var wFrom = fromPos.Y == 20 ? 15 : fromPos.Y == -20 ? -15 : fromPos.Y;
                    // Zones behind the current row in the chosen direction are skipped. Zones on
                    // the same row stay candidates.
                    if ((towardsNorth && wPos < wFrom) || (!towardsNorth && wPos > wFrom))
                        continue;
                }
                var distance = (int)fromPos.Distance(zPos);
                int weight = 50 - distance; //distance
                // Weights under 26 are halved, and weights of 40 or more are scaled by 1.5 and
                // truncated, so nearby zones dominate the roll.
                if (weight < 26) {
                    weight /= 2;
                } else if (weight >= 40) {
                    weight = (int)(weight * 1.5f);
                }
                // Inclusive range from cnt to cnt+weight-1. cnt then moves to the next free value,
                // so ranges never overlap.
                rngMap[z] = new int[]{ cnt, cnt + weight - 1 };
                cnt += weight;
            }

            // The upper bound is exclusive, so dieRoll lies in 1..cnt-1, which is exactly the span
            // of the assigned ranges.
            dieRoll = UnityEngine.Random.Range(1, cnt);
            foreach (var rngKv in rngMap) {
                if (rngKv.Value[0] <= dieRoll && dieRoll <= rngKv.Value[1]) {
                    return rngKv.Key;
                }
            }

            // Reached when no range holds the roll, for example when filtering leaves no candidate
            // and cnt stays 1.
            throw new Exception("GetRandomZone impossible move " + from + " d:" + directed + " n:" + towardsNorth);
        }
    }

}
