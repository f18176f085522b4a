/*
 * Plays the story's opening dialogues in their scenes the way a player does, then reads the
 * balloons, texts and game state the taps leave behind. Each scene test boots the story, puts it
 * at a step and drives it with the Play helpers in a fixed order: Intro closes the intro card
 * before Next and Choose can act, and ToCard ends the dialogue. The Theory tests skip the scene:
 * Run steps Outspoken node by node with the chosen answers, then applies the game's karma, chaos,
 * relationship and actor accounting. The class joins the engine collection, so it never runs
 * alongside other engine tests.
 */
using System.Linq;
using DG.Outspoken;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static FootballDrama.StoryStepConfig.StepName;
using RelativeFinNum = OL.TT.RelativeFinNum;

namespace FootballDrama.Tests.Dialogues
{
    /// <summary>The story's dialogues in the "Dialogues" and "Theme" scenes, from the first line to the next story step</summary>
    [Collection(EngineCollection.Name)]
    public class DialogueSceneTests
    {
        /// <summary>
        /// The cat dialogue's first line as Play.Lines renders it. The "&gt; " prefix marks a
        /// balloon that is not on the left, so the line belongs to the second actor. Several tests
        /// compare against it.
        /// </summary>
        const string Hello = "> Meow. Welcome to Calchester Assembled, coach.";

        [Fact]
        public void NewGameOpensTheCatDialogueWithItsIntroCardAndFirstLine()
        {
            FVManager FVI = Story.Story.Boot();
            Object.FindObjectOfType<IntroManager>().NewGame();
            // The wait covers both the scene name and DialogueUIElements.I, because Play.Intro and
            // Play.Lines read that element and would fail while it is null.
            Play.Until(() => SceneManager.GetActiveScene().name == "Dialogues" && DialogueUIElements.I != null);
            Assert.Equal(CAT_DIALOGUE, FVI.CurrentStoryStep.Step);

            Play.Intro();
            Assert.Equal("A cat in the office", Play.UI.IntroductionTitle.text);
            // A tuple compares both actor names in one assertion, with the first actor on the left
            // side.
            Assert.Equal(("Rocco", "The Cat"), (Play.UI.FirstActorName.text, Play.UI.SecondActorName.text));
            // Only one balloon shows after the intro. Each later line waits for a tap.
            Assert.Equal(new[] { Hello }, Play.Lines());
        }

        [Fact]
        public void TheStoryStateComesFirstWhenTheStepAsksForIt()
        {
            FVManager FVI = Story.Story.Boot();
            Story.Story.At(FVI, CAT_DIALOGUE);
            // The flag is set after At and before the scene loads, so the scene finds it when it
            // starts. The finally puts it back, so a later test that reaches the same step object
            // does not open on the story state.
            FVI.CurrentStoryStep.ShowStateBefore = true;
            try
            {
                SceneManager.LoadScene("Dialogues");
                Play.Until(() => StoryStateManager.I.Container.gameObject.activeSelf);
                // Three seconds pass and still no dialogue has started, because the open story
                // state holds it back.
                EngineLoop.Advance(3);
                Assert.Null(DialogueManager.I.CurrentDialogue);
                Assert.Contains("Karma " + ClubInstance.Calc.MatchStatePersistent.Karma, StoryStateManager.I.StateText.text);

                // Closing the state panel is what lets the dialogue's intro card appear.
                StoryStateManager.I.CloseStoryState();
                Play.Intro();
                Assert.Equal(new[] { Hello }, Play.Lines());
            }
            finally
            {
                FVI.CurrentStoryStep.ShowStateBefore = false;
            }
        }

        [Fact]
        public void LinesComeOneATapWithTheSpeakersSideThenTheChoiceAndItsAnswer()
        {
            Play.Step(CAT_DIALOGUE);
            Play.Intro();
            Play.Next();
            TeamMatchState rocco = ClubInstance.Calc.MatchStatePersistent;
            // The coach's line is on the left and embeds the persistent karma and chaos, so the
            // expected text is built from those values.
            Assert.Equal(new[] { Hello, "< A talking cat... My karma is " + rocco.Karma + ", my chaos is " + rocco.Chaos + "." }, Play.Lines());
            Play.Next();
            // Choices lists only the active choice buttons, in button order.
            Assert.Equal(new[] { "Pet the cat", "Shoo it away" }, Play.Choices());

            Play.Choose(0);
            // Skip(2) drops the two earlier lines. The chosen answer comes back as a left balloon,
            // followed by the cat's reply.
            Assert.Equal(new[] { "< Pet the cat", "> Purr... You have a friend, coach." }, Play.Lines().Skip(2));
            // Choice 0 sets the dialogue's karma variable to 1. The club's own karma changes only
            // when the dialogue ends, which the end-of-dialogue test checks.
            Assert.Equal(1, OutVar.Karma);
            // Index 2 is the third balloon, the chosen answer. Its feedback text appears some
            // frames later, so the test waits for it rather than asserting at once.
            Balloon chosen = Play.UI.BalloonsContainer.GetComponentsInChildren<Balloon>()[2];
            Play.Until(() => Play.Text(chosen, "FeedbackText") == "+1");
        }

        [Fact]
        public void ZoomInShowsTheQuestionAboveAndTheReplyBelowUntilClosed()
        {
            Play.Step(MEET_PRESIDENT);
            Play.Intro();
            // This step opens on a popup image. Settle also waits for the popup container to hide
            // before it returns.
            Assert.EndsWith("OFFICE", Play.UI.PopupImage.overrideSprite.name);
            SpecialLayoutManager special = SpecialLayoutManager.I;

            Play.Next();
            Assert.True(special.SpecialLayoutActive);
            // The zoom text arrives over several frames, so the test waits for it. The question is
            // already in place on the right when that text is done.
            Play.Until(() => Play.Text(special, "ZoomInText") == "Let me think about it, president.");
            Assert.Equal("Tell me straight: what will Calchester Assembled do this season?", Play.Text(special, "ZoomTextRight"));

            // Tap calls CloseSpecial every frame until the layout reports itself inactive. Settle
            // then waits for the choices, and the last wait lets the layout's graphics go away.
            Play.Tap(special.CloseSpecial, () => !special.SpecialLayoutActive);
            Play.Settle();
            Play.Until(() => special.GetComponentsInChildren<Graphic>().Length == 0);
            Assert.Equal(3, Play.Choices().Count);
        }

        [Fact]
        public void TheBigChoiceScreenAsksAndTakesTheAnswer()
        {
            Play.Step(MEET_SILVIO);
            Play.Intro();
            Play.Next();
            SpecialLayoutManager special = SpecialLayoutManager.I;
            // ChoiceNode is a private field, read by reflection with Play.Field (instance,
            // non-public).
            Button[] buttons = Play.Field<Button[]>(special, "ChoiceNode");
            // The click is held back until the second button has faded in fully (alpha 1) and the
            // question is in place.
            Play.Until(() => buttons[1].GetComponent<CanvasGroup>().alpha == 1
                && Play.Text(special, "ChoiceQuestionTextRight") == "A little help from me, a little help from you, and Calchester Assembled wins. Deal?");
            Assert.Equal("I'm listening.", Play.Text(buttons[1], "Text"));

            // Click sends the click through the event system and fails the test if the button
            // takes no click.
            Play.Click(buttons[1].gameObject);
            Play.Settle();
            Assert.False(special.SpecialLayoutActive);
            Play.Until(() => special.GetComponentsInChildren<Graphic>().Length == 0);
            Assert.Equal("> I knew we would understand each other.", Play.Lines().Last());
            // Picking buttons[1] stores 2, so the stored value is not the zero-based button index.
            Assert.Equal(2, OutVar.SpecialFocusedIntValue);
        }

        [Fact]
        public void TheEndShowsMoraleConsequencesAndTheCardWonThenTheNextStepPlays()
        {
            FVManager FVI = Play.Step(CAT_DIALOGUE);
            // Karma is read before the dialogue, so the +1 check below holds whatever the booted
            // state starts with.
            int karma = ClubInstance.Calc.MatchStatePersistent.Karma;
            Play.Intro();
            Play.Next();
            Play.Next();
            Play.Choose(0);
            // The inputs match the earlier choice test. ToCard then taps the last line away and
            // keeps tapping through morale and consequences until the won card's group is visible.
            Play.ToCard();

            Assert.Equal("The cat likes you", Play.UI.MoraleText.text);
            Assert.Equal(karma + 1, ClubInstance.Calc.MatchStatePersistent.Karma);
            Assert.Equal(RelativeFinNum.One, FVI.LadyCat.RelationshipWithCoach);
            // The won card is found by matching its description to the shown title. Single throws
            // if no card type matches, or if more than one does.
            CardType won = CardType.CardTypes.Values.Single(card => card.Description() == Play.Text(WonCardManager.I, "WonCardTitle"));
            Assert.Equal(CardType.CardCategory.KARMISH_BEHAVIOUR, won.Category);
            Assert.True(FVI.Rocco.CardInventory[won.Type] > 0);
            Assert.StartsWith("Your karma changed.", Play.UI.ConsequencesText.text);

            // OK on the card is tapped until the next step's Theme scene is active and its UI
            // element is set. By then a saved game exists.
            Play.Tap(WonCardManager.I.Ok, () => SceneManager.GetActiveScene().name == "Theme" && DialogueUIElements.I != null);
            Assert.Equal(THEME, FVI.CurrentStoryStep.Step);
            Assert.True(OL.LocalAndCloudSaveLoad.I.ExistsSavedGame());
            Play.Intro();
            Assert.Equal("The season begins", Play.UI.IntroductionTitle.text);
            Assert.StartsWith("Radio Calchester. Ten clubs", Play.UI.FullScreenText.text);
            Assert.True(Play.UI.FullScreenText.gameObject.activeInHierarchy);
            Assert.Equal("> The bookmakers give Calchester Assembled no chance. Will the new coach prove them wrong?", Play.Lines().Last());
            Play.Next();
            Play.Choose(1);
            // Choose(1) takes the second option. TakeLast(2) reads the answer and the radio's
            // reply.
            Assert.Equal(new[] { "< Throw the radio out of the window.", "> Krrr... bzzz..." }, Play.Lines().TakeLast(2));
        }

        [Fact]
        public void ASecondDialogueInTheSameSceneOpensPlaysAndEndsAsTheFirst()
        {
            FVManager FVI = Play.Step(CAT_DIALOGUE);
            int ended = 0;
            // The handler counts every DialogueEnded across both runs.
            DialogueManager.I.DialogueEnded += () => ended++;
            for (int run = 1; run <= 2; run++)
            {
                if (run == 2)
                {
                    // The second run restarts the same step's dialogue in the already loaded
                    // scene. It first waits for the old balloons to clear.
                    DialogueManager.I.RunDialogue(FVI.CurrentStoryStep.Dialogue);
                    Play.Until(() => Play.Lines().Count == 0);
                }
                Play.Intro();
                Assert.Equal(new[] { Hello }, Play.Lines());
                new GameObject("DialogueManager").AddComponent<DialogueManager>(); // a duplicate, removed as it wakes
                Play.Next();
                Play.Next();
                Play.Choose(0);
                Assert.Equal("> Purr... You have a friend, coach.", Play.Lines().Last());
                Play.ToCard();
                // The count goes up by exactly one per run, even with the duplicate manager added
                // during each run.
                Assert.Equal(run, ended);
            }
        }

        // ≡≡≡ The rules these rest on ≡≡≡

        /// <summary>Plays the current step's dialogue without its scene: the game's setup before it, the choices, the game's accounts after it</summary>
        static DialogueNode Run(FVManager FVI, params int[] choices)
        {
            DialogueInstanceHelper.SetupVarsBeforeDialogue();
            Dialogue dialogue;
            OutspokenManager.LoadDialogue(FVI.CurrentStoryStep.Dialogue.guid, out dialogue);
            DialogueNode node = dialogue.Start(null, true);
            int chosen = 0;
            // "&&" binds tighter than "||". The loop steps while a non-choice node has a next
            // node, or while it sits at a choice and answers remain. With choices {1}, text nodes
            // advance by Next(), the first choice takes Next(1), and a later choice stops the loop
            // with that node returned. With no answers it stops at the first choice or the last
            // node.
            while (node.HasNext() && node.type != DialogueNodeType.Choice || node.type == DialogueNodeType.Choice && chosen < choices.Length)
            {
                // The post-increment uses up the answers in order, one per choice node.
                node = node.type == DialogueNodeType.Choice ? dialogue.Next(choices[chosen++]) : dialogue.Next();
            }
            // After the walk, the accounts run in this order: karma and chaos, then relationships,
            // then the step's callback on its actors.
            DialogueInstanceHelper.DialogueComputeKarmaChaos();
            DialogueInstanceHelper.DialogueComputeRelationshipChanges();
            FVI.CurrentStoryStep.CallbackOnActors();
            return node;
        }

        /// <summary>
        /// Each row gives the choice index, the expected karma and chaos changes, and the
        /// president's resulting expectation.
        /// </summary>
        [Theory]
        [InlineData(0, 1, 0, President.ChampionshipExpectations.NO_RELEGATION)]
        [InlineData(1, 0, 0, President.ChampionshipExpectations.MODERATE)]
        [InlineData(2, 0, 1, President.ChampionshipExpectations.CHAMPIONS)]
        public void TheChosenAnswerSetsKarmaChaosAndWhatThePresidentExpects(int choice, int karma, int chaos, President.ChampionshipExpectations expected)
        {
            FVManager FVI = Story.Story.Boot();
            Story.Story.At(FVI, MEET_PRESIDENT);
            TeamMatchState state = ClubInstance.Calc.MatchStatePersistent;
            (int karmaBefore, int chaosBefore) = (state.Karma, state.Chaos);

            Run(FVI, choice);
            // The changes are compared with values read before the run, so any karma or chaos
            // already in the booted state does not matter.
            Assert.Equal((karma, chaos), (state.Karma - karmaBefore, state.Chaos - chaosBefore));
            // The expectation is read after Run has done its accounting and the actor callback.
            Assert.Equal(expected, FVI.Boris.Expectations);
        }

        /// <summary>
        /// Each row gives the club's goals, the opponent's goals and the line expected after the
        /// opening. Here that is a 2-0 win and a 1-1 draw.
        /// </summary>
        [Theory]
        [InlineData(2, 0, "You were lucky today. It won't happen again.")]
        [InlineData(1, 1, "Better luck next time, coach.")]
        public void AConditionShowsOnlyTheLineThatFitsTheLastResult(int calc, int opponent, string line)
        {
            FVManager FVI = Story.Story.Boot();
            // A completed match with the row's scores is recorded, so the dialogue's condition has
            // a last result to read.
            Story.Story.Play(FVI, 2, calc, opponent);
            Story.Story.At(FVI, COACH_DRAMA);
            DialogueInstanceHelper.SetupVarsBeforeDialogue();
            Dialogue dialogue;
            // This test loads the dialogue by its name, whereas Run loads it by the step's guid.
            OutspokenManager.LoadDialogue("COACH_DRAMA", out dialogue);

            // The opening line names the trainer of the latest match's opponent.
            Assert.Equal("I am " + FVI.LatestCompletedCalcMatch.Opponent().Trainer + ". Good game, coach?", dialogue.Start(null, true).parsedContents[0].parsedText);
            // Only the node whose condition fits the result is reached, and a choice follows it.
            Assert.Equal(line, dialogue.Next().parsedContents[0].parsedText);
            Assert.Equal(DialogueNodeType.Choice, dialogue.Next().type);
        }

        /// <summary>
        /// In this row the step and the next step are the same: after the card is read, the step
        /// stays current while the scene changes.
        /// </summary>
        [Theory]
        [InlineData(GAME_OVER_SIMPLY_GOT_AXED, GAME_OVER_SIMPLY_GOT_AXED, "PlotEvents")]
        public void ReadingTheCardEndsTheStepAndOpensTheNextOnesScene(StoryStepConfig.StepName step, StoryStepConfig.StepName next, string scene)
        {
            FVManager FVI = Play.Step(step);
            // ReadCardsOK is called only after the UI manager exists and a dialogue is running.
            Play.Until(() => DialogueUIManager.I != null && DialogueManager.I.CurrentDialogue != null);
            DialogueUIManager.I.ReadCardsOK();
            Play.Until(() => SceneManager.GetActiveScene().name == scene);
            Assert.Equal(next, FVI.CurrentStoryStep.Step);
            // Reading the card also marks the step as experienced by the coach.
            Assert.True(FVI.Rocco.DidExperience(step));
        }
    }
}
