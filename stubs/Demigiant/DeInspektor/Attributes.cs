// Stand-in for DG.DeInspektor.Attributes (Demigiant DeInspektor): the inspector attributes the project marks its fields and methods with.
// They only carry their settings: outside Unity's editor nothing draws them.
using System;
using UnityEngine;

namespace DG.DeInspektor.Attributes
{
    public enum DePosition
    {
        HDefault,
        HExtended
    }

    /// <summary>A header drawn above a field, with hex colours</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DeHeaderAttribute : Attribute
    {
        public string text;
        public string backgroundColor;
        public string textColor;
        public FontStyle fontStyle;
        public int fontSize;
        public int order;

        public DeHeaderAttribute(string text, string backColor = null, string titleColor = null, FontStyle titleStyle = FontStyle.Bold, int titleSize = 11)
        {
            this.text = text;
            backgroundColor = backColor;
            textColor = titleColor;
            fontStyle = titleStyle;
            fontSize = titleSize;
        }
    }

    /// <summary>Marks an object field that should not stay empty (unless canBeEmpty)</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DeEmptyAlertAttribute : Attribute
    {
        public bool canBeEmpty;

        public DeEmptyAlertAttribute(bool canBeEmpty = false)
        {
            this.canBeEmpty = canBeEmpty;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class DeRangeAttribute : Attribute
    {
        public float min;
        public float max;

        public DeRangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    /// <summary>Draws a bool field as a toggle button</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DeToggleButtonAttribute : Attribute
    {
        public DePosition position;

        public DeToggleButtonAttribute(DePosition position = DePosition.HDefault)
        {
            this.position = position;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class DeImagePreviewAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class DeColoredLabelAttribute : Attribute
    {
        public string textColor;
        public string backgroundColor;

        public DeColoredLabelAttribute(string textColor, string backgroundColor)
        {
            this.textColor = textColor;
            this.backgroundColor = backgroundColor;
        }
    }

    /// <summary>Draws a button in the inspector that calls the method</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class DeMethodButtonAttribute : Attribute
    {
        public string text;
        public int order;

        public DeMethodButtonAttribute(string text = null, int order = 0)
        {
            this.text = text;
            this.order = order;
        }
    }
}
