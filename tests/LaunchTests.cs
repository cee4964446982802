/*
 * Checks the scene right after its first load: start menu shown, music logged, first platform
 * blank and uncoloured, ball given a colour, and multi-touch switched off again by a reload.
 */
using ColorTwist;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LaunchTests : GameTest
    {
        [Fact]
        public void LaunchLaysPlatformsAndShowsStartMenuWithMusic()
        {
            Assert.True(Gui.StartGUI.activeSelf);
            Assert.True(Logged("Sound: music"));
            Platform first = Game.GetPlatformByIdx(0);
            Assert.False(first.IsColored);
            Assert.Equal(BaseColor.Blank, first.CurrentColor);
            Assert.NotEqual(BaseColor.Blank, Game.Player.Color);
            Input.multiTouchEnabled = true;
            Reload();
            Assert.False(Input.multiTouchEnabled);
        }
    }
}
