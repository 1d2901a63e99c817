using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AirFleet.Tests
{
    /// <summary>
    /// Each test starts from a fresh world with the script created as the game creates it, and
    /// reads what the game would show.
    /// </summary>
    public abstract class ScriptTest : IDisposable
    {
        private readonly TextWriter _console = Console.Out;
        private readonly StringWriter _shown = new StringWriter();
        protected readonly Menu Script;
        private int _selected;

        protected ScriptTest()
        {
            GameSide.NewWorld();
            Console.SetOut(_shown);
            Script = new Menu();
        }

        public void Dispose() => Console.SetOut(_console);

        protected static Ped Player => Game.Player.Character;

        /// <summary>Each key or control, then one tick; returns what was shown since the last call.</summary>
        protected string Do(params object[] inputs)
        {
            foreach (object input in inputs)
            {
                if (input is Keys key)
                    GameSide.KeyDown(Script, key);
                else
                    GameSide.Press((GTA.Control)input);
                GameSide.Tick(Script);
            }
            return Shown();
        }

        protected string Tick(int ticks = 1)
        {
            for (int i = 0; i < ticks; i++)
                GameSide.Tick(Script);
            return Shown();
        }

        protected string Shown()
        {
            string shown = _shown.ToString();
            _shown.GetStringBuilder().Clear();
            return shown;
        }

        /// <summary>
        /// From the closed main menu: opens it, moves to the item at that index, presses the controls
        /// (accept when none are given), then closes the menu.
        /// </summary>
        protected string Choose(int index, params GTA.Control[] controls)
        {
            var inputs = new List<object> { Keys.F8 };
            inputs.AddRange(Enumerable.Repeat((object)GTA.Control.FrontendDown, (index - _selected + 7) % 7));
            inputs.AddRange((controls.Length > 0 ? controls : new[] { GTA.Control.FrontendAccept }).Cast<object>());
            inputs.Add(GTA.Control.FrontendCancel);
            _selected = index;
            return Do(inputs.ToArray());
        }

        protected static Vehicle[] Vehicles => World.GetAllVehicles();

        protected static Vector3 At(float x, float y, float z) => new Vector3(x, y, z);
    }
}
