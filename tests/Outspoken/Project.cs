using System.Collections.Generic;
using DG.Outspoken;
using UnityEngine;
using Xunit;

namespace FootballDrama.Tests.Outspoken
{
    /// <summary>The game's dialogue project (002_Assets/StreamingAssets) and ways to play it</summary>
    static class Project
    {
        /// <summary>
        /// The project key used by LoadProject and IsProjectLoaded.
        /// </summary>
        public const string Path = "Assets/StreamingAssets/FootballDrama";
        public const string CatGuid = "CAT_DIALOGUE";

        /// <summary>Fresh engine and Outspoken, with the game's project loaded (local files load at once)</summary>
        public static void Load(SystemLanguage lang = SystemLanguage.English)
        {
            Engine.Reset();
            OutspokenManager.LoadProject(Path, lang);
            Assert.True(OutspokenManager.IsProjectLoaded(Path));
        }

        public static Dialogue LoadCat()
        {
            Dialogue dialogue;
            OutspokenManager.LoadDialogue(CatGuid, out dialogue);
            // The out value is the same instance the manager keeps as loaded.
            Assert.Same(dialogue, OutspokenManager.GetLoadedDialogueByGuid(CatGuid));
            return dialogue;
        }

        /// <summary>Starts the dialogue and goes on to its choice node</summary>
        public static DialogueNode ToChoice(Dialogue dialogue)
        {
            // cat-hello, then rocco-thought, then the choice node.
            dialogue.Start();
            dialogue.Next();
            return dialogue.Next();
        }

        public static string Text(DialogueNode node, int index = 0)
        {
            // A choice node has one content per option, so index picks the option.
            return node.parsedContents[index].parsedText;
        }

        public static List<string> Texts(DialogueNode node)
        {
            // All contents in order, one per option on a choice node.
            return node.parsedContents.ConvertAll(c => c.parsedText);
        }
    }
}
