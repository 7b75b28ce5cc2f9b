using Xunit;

namespace StupidSpaceThing.Tests
{
    public class MenuTests
    {
        const string NoController = "Please connect an official Xbox 360 controller";

        // Each exit must end the program before the last line, which would show the warning.
        [Theory]
        [InlineData("DPadDown\n\nDPadDown\n\nA\n\nunplug\n")]
        [InlineData("Back\n\nunplug\n")]
        [InlineData("Keys.Escape\nunplug\n")]
        public void ExitEndsTheProgram(string script)
        {
            string printed = Play.Run(script);
            Assert.Contains("Made by Alex Fenwick", printed);
            Assert.DoesNotContain(NoController, printed);
        }

        [Fact]
        public void UnpluggedControllerIsAskedFor()
        {
            Assert.Contains(NoController, Play.Run("\nunplug\n"));
        }

        [Fact]
        public void ShouldersChooseTheLevelWithinOneToThree()
        {
            Play.Run("RightShoulder\n\nRightShoulder\n\nRightShoulder\n\n");
            Assert.Equal(3, Game1.Level);
            Play.Run("LeftShoulder\n\nLeftShoulder\n\nLeftShoulder\n\n", 3);
            Assert.Equal(1, Game1.Level);
            Assert.Contains("Level 2 - Defense", Play.Run("RightShoulder\n\nA\n\n"));
        }

        // A second pad works the menu too, and a press it holds for frames counts once.
        [Fact]
        public void SecondPadChoosesAndStartsALevel()
        {
            Assert.Contains("Level 2 - Defense", Play.Run("5 2:RightShoulder\n\n2:A\n\n"));
        }
    }
}
