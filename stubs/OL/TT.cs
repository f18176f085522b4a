// Stand-in for OL.TT (the studio's framework OL): the toolbox; here random picks, numbers, strings, lists, the FinNum scales and CSV parsing.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace OL
{
    public static partial class TT
    {
        /// <summary>A finite number: a small non negative scale of power</summary>
        public enum FinNum { Zero = 0, One = 1, Two = 2, Three = 3 }

        /// <summary>A change on the FinNum scale</summary>
        public enum RelativeFinNum { MinusThree = -3, MinusTwo = -2, MinusOne = -1, Zero = 0, One = 1, Two = 2, Three = 3 }

        #region random

        public static bool BoolRND()
        {
            return UnityEngine.Random.value < 0.5f;
        }

        /// <summary>+1 or -1</summary>
        public static int PosOrNegRND()
        {
            return BoolRND() ? 1 : -1;
        }

        public static FinNum RandomFinNum()
        {
            return (FinNum)UnityEngine.Random.Range((int)FinNum.Zero, (int)FinNum.Three + 1);
        }

        public static FinNum RandomPosFinNum()
        {
            return (FinNum)UnityEngine.Random.Range((int)FinNum.One, (int)FinNum.Three + 1);
        }

        /// <summary>A key picked with chances proportional to its weight</summary>
        public static T GetRandomWeightObject<T>(Dictionary<T, float> weights)
        {
            float total = 0;
            foreach (float weight in weights.Values)
            {
                total += weight;
            }
            float pick = UnityEngine.Random.Range(0f, total);
            T last = default(T);
            foreach (KeyValuePair<T, float> pair in weights)
            {
                last = pair.Key;
                if (pick < pair.Value)
                {
                    return pair.Key;
                }
                pick -= pair.Value;
            }
            return last;
        }

        /// <summary>Shuffles the list in place</summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T swap = list[i];
                list[i] = list[j];
                list[j] = swap;
            }
        }

        #endregion

        #region numbers

        public static bool IsEven(int number)
        {
            return number % 2 == 0;
        }

        public static bool Between(int value, int min, int max, bool inclusive = false)
        {
            return inclusive ? value >= min && value <= max : value > min && value < max;
        }

        /// <summary>True if the value is within min and max, both included</summary>
        public static bool Betweenf(this float value, float min, float max)
        {
            return value >= min && value <= max;
        }

        public static Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
        {
            return Quaternion.Euler(angles) * (point - pivot) + pivot;
        }

        #endregion

        #region FinNum

        public static FinNum IncreaseFinNum(FinNum value)
        {
            return ClampFinNum((int)value + 1);
        }

        public static FinNum DecreaseFinNum(FinNum value)
        {
            return ClampFinNum((int)value - 1);
        }

        /// <summary>The value changed by the relative amount, kept on the scale</summary>
        public static FinNum ModifyBy(FinNum value, RelativeFinNum change)
        {
            return ClampFinNum((int)value + (int)change);
        }

        public static RelativeFinNum ModifyRelativeFinNum(RelativeFinNum value, int change)
        {
            return (RelativeFinNum)Mathf.Clamp((int)value + change, (int)RelativeFinNum.MinusThree, (int)RelativeFinNum.Three);
        }

        /// <summary>A sheet cell holding a signed number ("2", "+1", "-3") as a relative FinNum, kept on the scale</summary>
        public static RelativeFinNum GetFromSheet(string cell)
        {
            return ModifyRelativeFinNum(RelativeFinNum.Zero, int.Parse(cell.Trim()));
        }

        static FinNum ClampFinNum(int value)
        {
            return (FinNum)Mathf.Clamp(value, (int)FinNum.Zero, (int)FinNum.Three);
        }

        #endregion

        #region strings

        public static bool IsNullOrWhitespace(this string text)
        {
            return string.IsNullOrWhiteSpace(text);
        }

        /// <summary>"RRGGBB" or "RRGGBBAA", with or without a leading #, as a colour</summary>
        public static Color HexToColor(this string hex)
        {
            hex = hex.Trim().TrimStart('#');
            float Channel(int i) => i + 2 <= hex.Length ? System.Convert.ToInt32(hex.Substring(i, 2), 16) / 255f : 1f;
            return new Color(Channel(0), Channel(2), Channel(4), Channel(6));
        }

        /// <summary>The text followed by the paragraph, a blank line between them</summary>
        public static string AddNewParagraph(string text, string paragraph)
        {
            return string.IsNullOrEmpty(text) ? paragraph : text + "\n\n" + paragraph;
        }

        /// <summary>A change as shown to the player: "+2", "-1", "0"</summary>
        public static string DeltaToString(int delta)
        {
            return delta > 0 ? "+" + delta : delta.ToString();
        }

        #endregion

        #region CSV

        /// <summary>The rows of a CSV text after its header row; quoted cells may hold commas, quotes ("") and new lines; blank lines are skipped</summary>
        public static List<List<string>> ParseCSV(string csv)
        {
            List<List<string>> rows = ParseCSVWithHeader(csv);
            if (rows.Count > 0)
            {
                rows.RemoveAt(0);
            }
            return rows;
        }

        /// <summary>All the rows of a CSV text, header included</summary>
        public static List<List<string>> ParseCSVWithHeader(string csv)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder cell = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < csv.Length; i++)
            {
                char c = csv[i];
                if (quoted)
                {
                    if (c != '"')
                    {
                        cell.Append(c);
                    }
                    else if (i + 1 < csv.Length && csv[i + 1] == '"')
                    {
                        cell.Append('"');
                        i++;
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    row.Add(cell.ToString());
                    cell.Clear();
                }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < csv.Length && csv[i + 1] == '\n')
                    {
                        i++;
                    }
                    AddCSVRow(rows, row, cell);
                    row = new List<string>();
                }
                else
                {
                    cell.Append(c);
                }
            }
            AddCSVRow(rows, row, cell);
            return rows;
        }

        static void AddCSVRow(List<List<string>> rows, List<string> row, StringBuilder cell)
        {
            row.Add(cell.ToString());
            cell.Clear();
            if (row.Count > 1 || row[0].Length > 0)
            {
                rows.Add(row);
            }
        }

        #endregion
    }
}
