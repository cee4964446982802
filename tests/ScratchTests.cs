using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ScratchTests : GameTest
    {
        [Fact]
        public void GodRun()
        {
            Game.IsGodMode = true;
            Game.Player.IsInvincible = true;
            Click("Play");
            for (int i = 0; i < 60; i++)
            {
                Wait(1);
                Console.WriteLine(Host.Program.Status() + " path=" + Game.Player.PathPosition + " dir=" + Game.Player.MoveDirection);
                if (Gui.TutorialGUI.activeSelf) { Click("Tap"); }
            }
            Console.WriteLine("lines " + EngineHost.Lines.Count); foreach (var l in EngineHost.Lines.Where(l => !l.Contains("Sound"))) Console.WriteLine(l);
        }
    }
}
