/*
 * Runs the Outspoken dialogue library against the game's story project: loading the project and
 * its variables, stepping through the cat dialogue node by node, parsing texts and routing
 * conditions, local and global variables, actors and portraits, language switching, pooling and
 * files that are missing at first. Each test starts from a fresh load of the project, so values
 * set by one test do not decide another. Handlers on OutspokenNotifier, the pooling limit and the
 * temporary assets folder are all undone in finally blocks, so a failing assertion leaves nothing
 * set for the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DG.Outspoken;
using DG.Outspoken.Core;
using UnityEngine;
using Xunit;

namespace FootballDrama.Tests.Outspoken
{
    /// <summary>
    /// Sharing the engine collection with the match tests makes xUnit run them one after another
    /// rather than in parallel.
    /// </summary>
    [Collection(EngineCollection.Name)]
    public class DialogueTests
    {
        [Fact]
        public void LoadProject_ReadsIndexVarsAndActors()
        {
            Engine.Reset();
            string loadedPath = null;
            Action<ProjectIndex, string> onLoad = (index, path) => loadedPath = path;
            OutspokenNotifier.OnProjectLoad += onLoad;
            try {
                OutspokenManager.LoadProject(Project.Path, SystemLanguage.English);
            } finally {
                // The handler is removed even if the load throws.
                OutspokenNotifier.OnProjectLoad -= onLoad;
            }

            Assert.Equal(Project.Path, loadedPath);
            Assert.Equal("English", OutspokenManager.currLanguage);
            Assert.Equal("Story", OutspokenManager.currProject.collections.Single().name);
            Assert.Contains("CAT_DIALOGUE", OutspokenManager.GetProjectDialogueNames());
            // Only the first two actors are checked, in project order.
            Assert.Equal(new[] { "Rocco", "Cat" }, Actor.GetAll().Select(a => a.name).Take(2));
            // Every variable of the OutVar facade is declared, with its type
            var declared = OutspokenManager.currVars.globalVars.ToDictionary(v => v.id, v => v.type);
            foreach (PropertyInfo p in typeof(OutVar).GetProperties(BindingFlags.Public | BindingFlags.Static)) {
                // Any property type other than int, float or bool is expected to be String.
                // declared[p.Name] throws KeyNotFoundException when a property has no declared
                // variable.
                DialogueVarType expected = p.PropertyType == typeof(int) ? DialogueVarType.Int
                    : p.PropertyType == typeof(float) ? DialogueVarType.Float
                    : p.PropertyType == typeof(bool) ? DialogueVarType.Bool : DialogueVarType.String;
                Assert.Equal(expected, declared[p.Name]);
            }
            // The count is fixed at 43, so adding a global to the project or removing one fails
            // this test.
            Assert.Equal(43, declared.Count);
        }

        [Fact]
        public void PlayDialogue_FromStartThroughChoiceToEnd_DispatchesStepsAndTriggers()
        {
            Project.Load();
            Dialogue dialogue = Project.LoadCat();
            var steps = new List<string>();
            // Steps and triggers go into one list, so the order in which they interleave is
            // checked as well.
            dialogue.OnDialogueStep += (step, d, node) => steps.Add(step + " " + node.guid);
            Action<TriggerType, string> onTrigger = (type, text) => steps.Add(type + " " + text);
            OutspokenNotifier.OnTrigger += onTrigger;
            try {
                Assert.Equal("cat-hello", dialogue.Start().guid);
                Assert.Equal("rocco-thought", dialogue.Next().guid);
                DialogueNode choice = dialogue.Next();
                Assert.Equal(DialogueNodeType.Choice, choice.type);
                Assert.Equal(DialoguePlayState.AtChoiceNode, dialogue.playState);
                Assert.Equal(new[] { "Pet the cat", "Shoo it away" }, Project.Texts(choice));
                // Next(1) takes the second option and leads to cat-leaves; Next after the last
                // node returns null.
                Assert.Equal("cat-leaves", dialogue.Next(1).guid);
                Assert.Null(dialogue.Next());
            } finally {
                OutspokenNotifier.OnTrigger -= onTrigger;
            }

            // The choice node raises Enter and Exit like any other node, and the cloud layout
            // trigger fires between leaving cat-hello and entering the thought.
            Assert.Equal(new[] {
                "Start cat-hello", "Enter cat-hello", "Exit cat-hello", "LayoutCloud thought", "Enter rocco-thought",
                "Exit rocco-thought", "Enter rocco-choice", "Exit rocco-choice", "Enter cat-leaves", "Exit cat-leaves", "End cat-leaves"
            }, steps);
            Assert.Equal(DialoguePlayState.None, dialogue.playState);
            // History(-1) gives the latest entry, which is the text of the option chosen.
            Assert.Equal("Shoo it away", dialogue.History(-1).parsedText);
        }

        [Fact]
        public void NodeTexts_PrintValues_ApplyChosenAssignments_AndConditionsRoute()
        {
            Project.Load();
            Dialogue dialogue = Project.LoadCat();
            // Globals are set before Start, since node texts are parsed with the current values.
            OutVar.CD = "Calchester";
            OutVar.Karma = -1;
            OutVar.CurrentKarma = 3;

            Assert.Equal("Meow. Welcome to Calchester, coach.", Project.Text(dialogue.Start()));
            Assert.Equal("A talking cat... My karma is 3, my chaos is 0.", Project.Text(dialogue.Next()));
            dialogue.Next();
            Assert.Equal(-1, OutVar.Karma); // A choice's assignment waits for the choice
            DialogueNode hiss = dialogue.Next(0); // Karma 0: "Karma > 0" is false
            Assert.Equal("Hiss! Not today.", Project.Text(hiss));
            // Option 0 adds 1 to Karma before its condition is tested: −1 becomes 0, which fails,
            // and below 5 becomes 6, which passes.
            Assert.Equal(0, OutVar.Karma);
            Assert.Equal(-1, OutVar.NPCRel);

            OutVar.Karma = 5;
            // ToChoice brings the dialogue back to the choice for a second pass with Karma at 5.
            Project.ToChoice(dialogue);
            Assert.Equal("Purr... You have a friend, coach.", Project.Text(dialogue.Next(0)));
            Assert.Equal(6, OutVar.Karma);
            // The purr branch sets NPCRel to 0 and writes the final feedback.
            Assert.Equal(0, OutVar.NPCRel);
            Assert.Equal("The cat likes you", OutVar.FinalFeedback);
        }

        [Fact]
        public void GlobalVariables_SharedByOutspokenVarsAndOutVar()
        {
            Project.Load();
            OutVar.SpecialIncomingStringValue = "Monica";
            OutspokenVars.SetInt("CurrentChaos", 3);
            OutspokenVars.SetFloat("ShowImageFor", 2.5f);
            OutVar.RoccoBlink = true;

            // A value written through either facade is read back through the other; a bool reads
            // as int 1 and an int reads as its digits.
            Assert.Equal("Monica", OutspokenVars.GetString("SpecialIncomingStringValue"));
            Assert.Equal(3, OutVar.CurrentChaos);
            Assert.Equal(2.5f, OutVar.ShowImageFor);
            Assert.Equal(1, OutspokenVars.GetInt("RoccoBlink"));
            Assert.Equal("3", OutspokenVars.GetString("CurrentChaos"));
        }

        [Fact]
        public void LocalVariables_BelongToTheDialogue_UntilReset()
        {
            Project.Load();
            Dialogue dialogue = Project.LoadCat();
            Project.ToChoice(dialogue);
            Assert.False(dialogue.localVars.Exists("petted"));
            dialogue.Next(0);
            Assert.Equal(DialogueVarType.Bool, dialogue.localVars.GetType("petted"));
            Assert.True(dialogue.localVars.GetBool("petted"));
            // The option creates petted as a local bool of this dialogue; as a global its type
            // reads Unset.
            Assert.Equal(DialogueVarType.Unset, OutspokenVars.GetType("petted"));

            // Starting again with true as the second argument clears the local variables.
            dialogue.Start(null, true);
            Assert.False(dialogue.localVars.Exists("petted"));
        }

        [Fact]
        public void Actors_FoundByNameAndGuid_WithPortraitsByMood()
        {
            Project.Load();
            Actor rocco = Actor.ByName("Rocco");
            Assert.Equal("Rocco_Speak", rocco.GetPortraitByMood(MoodType.SPEAK).texture.name);
            Assert.Equal("Rocco_Happy", rocco.GetPortraitByMood(MoodType.Happy).texture.name);
            // A mood with no portrait gives null rather than the default portrait.
            Assert.Null(rocco.GetPortraitByMood(MoodType.Sad));
            Assert.Equal("Rocco", rocco.portraitSprite.texture.name);
            Assert.Equal(new Color(0.85f, 0.9f, 1f, 1f), rocco.secondaryColor);

            DialogueNode hello = Project.LoadCat().Start();
            // Looking the actor up by guid gives the same instance the node returns.
            Assert.Same(Actor.ByGuid("act-cat"), hello.GetActor());
            Assert.Equal(MoodType.Happy, hello.parsedContents[0].mood);
        }

        [Fact]
        public void SwitchLanguage_ReplacesTextsOfLoadedDialogues()
        {
            Project.Load();
            Dialogue dialogue = Project.LoadCat();
            OutVar.CD = "Calchester";
            DialogueNode hello = dialogue.Start();
            string changedTo = null;
            Action<string> onChanged = lang => changedTo = lang;
            OutspokenNotifier.OnLanguageChanged += onChanged;
            try {
                OutspokenManager.SwitchLanguage(SystemLanguage.Italian);
            } finally {
                OutspokenNotifier.OnLanguageChanged -= onChanged;
            }

            Assert.Equal("Italian", changedTo);
            Assert.Equal("Italian", OutspokenManager.currLanguage);
            // The hello node taken before the switch now yields Italian text, with the same
            // variable inserted.
            Assert.Equal("Miao. Benvenuto a Calchester, mister.", Project.Text(hello));
            Assert.Equal("Una gatta parlante... Il mio karma è 0, il mio caos è 0.", Project.Text(dialogue.Next()));
            Assert.Equal(new[] { "Accarezza la gatta", "Scacciala" }, Project.Texts(dialogue.Next()));
        }

        [Fact]
        public void GetFirstContentNode_LeavesThePlayingNodeWhereItWas()
        {
            Project.Load();
            Dialogue dialogue = Project.LoadCat();
            dialogue.Start();
            // GetFirstContentNode finds a node by guid, and gives null for an unknown one, without
            // moving the playing node: the current node and Next stay as they were.
            Assert.Equal("rocco-thought", dialogue.GetFirstContentNode("rocco-thought").guid);
            Assert.Null(dialogue.GetFirstContentNode("no-such-node"));
            Assert.Equal("cat-hello", dialogue.GetCurrNode().guid);
            Assert.Equal("rocco-thought", dialogue.Next().guid);
        }

        [Fact]
        public void RunAsSetup_RunsTheLogicUpToAJumpToDialogue()
        {
            Project.Load();
            Dialogue dialogue = Project.LoadCat();
            DialogueNode purr = dialogue.GetNodeByGuid("cat-purr");
            purr.type = DialogueNodeType.JumpToDialogue;
            purr.dataStr = "THEME";
            // The purr node is turned into a jump to THEME in memory. Loading with RunAsSetup then
            // runs the logic with no playback and stops at that jump.
            OutspokenManager.LoadDialogue(Project.CatGuid, out dialogue, LoadDialogueOptions.RunAsSetup);
            Assert.Equal(1, OutVar.Karma); // First choice taken, condition passed, then the jump
        }

        [Fact]
        public void Pooling_UnloadsOnlyDialoguesPastTheLimit()
        {
            Project.Load();
            // With pooling at 2, loading a third dialogue unloads the cat, the first loaded, and
            // keeps THEME loaded.
            OutspokenManager.SetPooling(2);
            try {
                Project.LoadCat();
                Dialogue theme, president;
                OutspokenManager.LoadDialogue("THEME", out theme);
                Assert.NotNull(OutspokenManager.GetLoadedDialogueByGuid(Project.CatGuid));
                OutspokenManager.LoadDialogue("MEET_PRESIDENT", out president);
                Assert.Null(OutspokenManager.GetLoadedDialogueByGuid(Project.CatGuid));
                Assert.Same(theme, OutspokenManager.GetLoadedDialogueByGuid("THEME"));
            } finally {
                // The limit is reset in finally so it does not carry into other tests.
                OutspokenManager.SetPooling(-1);
            }
        }

        [Fact]
        public void MissingDialogueFile_LoadsLaterOnceThere_AndLanguageStillSwitches()
        {
            string source = Application.streamingAssetsPath;
            string root = Path.Combine(Path.GetTempPath(), "FD-sa-" + Guid.NewGuid().ToString("N"));
            string theme = "/FootballDrama/Story/THEME.txt";
            // Every asset is copied into a unique temp folder except THEME; each path is rebuilt
            // from the part after the source root, and directories are created even for the
            // skipped file.
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories)) {
                Directory.CreateDirectory(Path.GetDirectoryName(root + file.Substring(source.Length)));
                if (!file.EndsWith(theme)) File.Copy(file, root + file.Substring(source.Length));
            }
            // The environment variable points the loader at the copy, so THEME starts out missing.
            Environment.SetEnvironmentVariable("FD_STREAMING_ASSETS", root);
            try {
                Project.Load();
                Dialogue dialogue;
                OutspokenManager.LoadDialogue("THEME", out dialogue);
                // Loading the missing file does not throw; it just leaves the dialogue unloaded.
                Assert.Null(OutspokenManager.GetLoadedDialogueByGuid("THEME"));
                File.Copy(source + theme, root + theme);
                OutspokenManager.LoadDialogue("THEME", out dialogue);
                // A later load finds the copied file, so the failed attempt was not kept.
                Assert.NotNull(OutspokenManager.GetLoadedDialogueByGuid("THEME"));
                OutspokenManager.SwitchLanguage(SystemLanguage.Italian);
                Assert.Equal("Italian", OutspokenManager.currLanguage);
            } finally {
                // The variable is cleared and the folder deleted so later tests read the real
                // assets.
                Environment.SetEnvironmentVariable("FD_STREAMING_ASSETS", null);
                Directory.Delete(root, true);
            }
        }
    }
}
