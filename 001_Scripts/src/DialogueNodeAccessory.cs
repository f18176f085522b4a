/*
 * Serializable containers for a node's triggers and attributes, which DialogueNode reads from the
 * first element of its accessory array. Each entry pairs a text with an enum type, and that type
 * decides whether the text is allowed.
 */
using System;
using System.Collections.Generic;
using DG.DeExtensions;

namespace DG.Outspoken
{
    /// <summary>
    /// Stores accessory data for triggers/attributes.
    /// Access accessoryData via triggers and attributes properties through DialogueNode
    /// </summary>
    [Serializable]
    public class DialogueNodeAccessory
    {
        public List<Trigger> triggers;
        public List<Attribute> attributes;

        [Serializable]
        public class SingleAccessory
        {
            public string text = "";

            internal bool TextAllowed(string typeString)
            {
                // Text is allowed unless the enum member's name ends in "T0". The check runs on
                // type.ToString(), so renaming enum members changes the result.
                return !typeString.EndsWith("T0");
            }
        }

        [Serializable]
        public class Trigger : SingleAccessory
        {
            public TriggerType type;
            public bool TextAllowed() { return TextAllowed(type.ToString()); }

            public EventType eventType = EventType.Enter;
        }

        [Serializable]
        public class Attribute : SingleAccessory
        {
            public AttributeType type;
            public bool TextAllowed() { return TextAllowed(type.ToString()); }
        }

        public enum EventType { None, Enter, Exit }
    }
}
