// Stand-in for the game's script API: the world, the player, the screen and the script host. What the game
// would show is printed on standard output.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GTA.Math;

namespace GTA
{
    /// <summary>The vehicles and peds that exist; the ground is flat at z = 0.</summary>
    public static class World
    {
        internal static readonly List<Entity> Entities = new List<Entity>();
        internal static readonly HashSet<object> Loaded = new HashSet<object>();
        internal static int LastHandle;
        internal static Ped Player;

        static World()
        {
            Reset();
        }

        public static Vehicle[] GetAllVehicles() => Entities.OfType<Vehicle>().ToArray();

        public static Ped CreatePed(Model model, Vector3 position) => Add(new Ped(model, position));

        internal static T Add<T>(T entity) where T : Entity
        {
            Entities.Add(entity);
            Show($"{entity} created at {entity.Position}");
            return entity;
        }

        internal static void Show(string text) => Console.WriteLine(text);

        /// <summary>A fresh world: the player stands on foot at the origin, heading 0.</summary>
        internal static void Reset()
        {
            Entities.Clear();
            Loaded.Clear();
            LastHandle = 0;
            Player = new Ped(PedHash.FreemodeMale01, new Vector3());
            Entities.Add(Player);
        }
    }

    public sealed class Player
    {
        public Ped Character => World.Player;
    }

    public static class Game
    {
        public static Player Player { get; } = new Player();

        public static bool IsControlJustPressed(int inputMode, Control control) => GameSide.Pressed.Contains(control);
    }

    public static class UI
    {
        public static void ShowSubtitle(string message) => World.Show("subtitle: " + message);
    }

    public abstract class Script
    {
        public event EventHandler Tick;
        public event KeyEventHandler KeyDown;

        public static void Wait(int ms) { }

        internal void OnTick() => Tick?.Invoke(this, EventArgs.Empty);
        internal void OnKeyDown(Keys key) => KeyDown?.Invoke(this, new KeyEventArgs(key));
    }

    /// <summary>
    /// The game's side, for the start and the tests: what the game does to a script and to its world.
    /// </summary>
    public static class GameSide
    {
        internal static readonly HashSet<Control> Pressed = new HashSet<Control>();
        internal static bool Shooting;
        internal static Vector3 AimedAt;

        public static void NewWorld() => World.Reset();

        /// <summary>The control counts as just pressed in the next tick.</summary>
        public static void Press(Control control) => Pressed.Add(control);

        /// <summary>The player shoots in the next tick, aiming at the point (zero: at nothing).</summary>
        public static void Shoot(Vector3 target)
        {
            Shooting = true;
            AimedAt = target;
        }

        public static void KeyDown(Script script, Keys key) => script.OnKeyDown(key);

        public static void Tick(Script script)
        {
            script.OnTick();
            Pressed.Clear();
            Shooting = false;
            AimedAt = default(Vector3);
        }
    }
}
