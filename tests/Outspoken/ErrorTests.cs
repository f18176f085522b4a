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
        public void MalformedExpression_IsLeftOutOfText_AndFailsItsCondition(string expression)
        {
            Project.Load();
            Dialogue dialogue = Project.LoadCat();
            DialogueNode hello = dialogue.GetNodeByGuid("cat-hello");
            hello.texts[0] = "Meow{" + expression + " } coach.";
            dialogue.GetNodeByGuid("karma-check").texts[0] = expression;
            OutVar.Karma = 5;

            Assert.Equal("Meow coach.", Project.Text(dialogue.Start()));
            dialogue.Next();
            dialogue.Next();
            Assert.Equal("cat-hiss", dialogue.Next(0).guid);
        }

        [Fact]
        public void MissingDialogue_LoadsNothing_AndLeavesLoadingUsable()
        {
            Project.Load();
            Dialogue missing;
            Assert.Null(OutspokenManager.LoadDialogue("dlg-none", out missing));
            Assert.Null(missing);
            Assert.Null(OutspokenManager.LoadDialogueByName("Dog", out missing));
            Assert.Null(missing);
            Assert.Equal("cat-hello", Project.LoadCat().Start().guid);
        }

        [Fact]
        public void UnknownVariable_ReadsAsDefault_AndPrintsNothing()
        {
            Project.Load();
            Assert.Equal(DialogueVarType.Unset, OutspokenVars.GetType("Morale"));
            Assert.Equal(0, OutspokenVars.GetInt("Morale"));
            Dialogue dialogue = Project.LoadCat();
            dialogue.GetNodeByGuid("cat-hello").texts[0] = "Morale: {Morale}.";
            Assert.Equal("Morale: .", Project.Text(dialogue.Start()));
        }
    }
}
