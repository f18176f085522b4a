/*
 * Checks how the dialogue engine treats bad input: broken condition expressions, an int variable
 * compared with a fraction, a mood symbol with no separator, dialogues that don't exist, and a
 * variable that was never set. Each test calls Project.Load first, so variables start fresh, and
 * then edits the cat dialogue's node texts in memory before playing it. The xUnit collection keeps
 * these tests from running in parallel with the other tests that share the engine.
 */
using DG.Outspoken;
using Xunit;

namespace FootballDrama.Tests.Outspoken
{
    [Collection(EngineCollection.Name)]
    public class ErrorTests
    {
        [Theory]
        [InlineData("Karma +")]
        [InlineData("Karma > > 0")]
        [InlineData("> 3")]
        [InlineData("Karma >")]
        [InlineData("Karma > 0 ||")]
        [InlineData("Karma > 1 + 2 * 3 *")]
        public void MalformedExpression_IsLeftOutOfText_AndFailsItsCondition(string expression)
        {
            Project.Load();
            Dialogue dialogue = Project.LoadCat();
            DialogueNode hello = dialogue.GetNodeByGuid("cat-hello");
            // The hello text becomes "Meow{" + expression + " } coach.", and the test expects
            // "Meow coach.", so the whole braced part must be dropped from the text.
            hello.texts[0] = "Meow{" + expression + " } coach.";
            // The same broken expression also becomes the condition checked after the choice.
            dialogue.GetNodeByGuid("karma-check").texts[0] = expression;
            OutVar.Karma = 5;

            Assert.Equal("Meow coach.", Project.Text(dialogue.Start()));
            dialogue.Next();
            dialogue.Next();
            // Start and the two Next calls reach the choice node. Karma is 5, which would pass a
            // sound "Karma > 0", so ending on cat-hiss shows that the broken condition counts as
            // false.
            Assert.Equal("cat-hiss", dialogue.Next(0).guid);
        }

        [Theory]
        [InlineData("Karma < 5.5", "cat-purr")]
        [InlineData("Karma == 5.5", "cat-hiss")]
        public void IntVariable_ComparedWithFraction_KeepsTheFraction(string condition, string next)
        {
            Project.Load();
            Dialogue dialogue = Project.LoadCat();
            dialogue.GetNodeByGuid("karma-check").texts[0] = condition;
            OutVar.Karma = 4;
            Project.ToChoice(dialogue);
            // Karma 4 plus 1 from petting gives 5. 5 < 5.5 is true and goes to cat-purr, and 5 ==
            // 5.5 is false and goes to cat-hiss. If 5.5 were cut to 5, both results would be
            // swapped.
            Assert.Equal(next, dialogue.Next(0).guid); // Petting makes Karma 5
        }

        [Theory]
        [InlineData(":O", "")]
        [InlineData(":OMeow.", "Meow.")]
        public void MoodSymbol_WithoutSeparator_IsTakenOffWhole(string text, string shown)
        {
            Project.Load();
            Dialogue dialogue = Project.LoadCat();
            dialogue.GetNodeByGuid("cat-hello").texts[0] = text;
            DialogueNode node = dialogue.Start();
            Assert.Equal(shown, Project.Text(node));
            // ":O" is read as the Surprised mood and removed from the text, whether or not more
            // text follows it.
            Assert.Equal(MoodType.Surprised, node.parsedContents[0].mood);
        }

        [Fact]
        public void MissingDialogue_LoadsNothing_AndLeavesLoadingUsable()
        {
            Project.Load();
            Dialogue missing;
            // An unknown guid returns null and also sets the out parameter to null. Lookup by name
            // does the same.
            Assert.Null(OutspokenManager.LoadDialogue("dlg-none", out missing));
            Assert.Null(missing);
            Assert.Null(OutspokenManager.LoadDialogueByName("Dog", out missing));
            Assert.Null(missing);
            // After the failed loads, the cat dialogue still loads and starts at its first node.
            Assert.Equal("cat-hello", Project.LoadCat().Start().guid);
        }

        [Fact]
        public void UnknownVariable_ReadsAsDefault_AndPrintsNothing()
        {
            Project.Load();
            Assert.Equal(DialogueVarType.Unset, OutspokenVars.GetType("Morale"));
            // A variable that was never set reads as Unset, and as 0 through GetInt, but it is
            // inserted into text as an empty string rather than "0".
            Assert.Equal(0, OutspokenVars.GetInt("Morale"));
            Dialogue dialogue = Project.LoadCat();
            dialogue.GetNodeByGuid("cat-hello").texts[0] = "Morale: {Morale}.";
            Assert.Equal("Morale: .", Project.Text(dialogue.Start()));
        }
    }
}
