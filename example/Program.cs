using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;

namespace AirFleet.Example
{
    /// <summary>
    /// The start: does the game's part. Creates the script as the game does, then takes one thing the
    /// player does from each line of standard input and runs one tick after it.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var script = new Menu();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                Console.WriteLine("> " + line.Trim());

                Ped player = Game.Player.Character;
                // Read again for each line, so it is null while the player is on foot and follows
                // a vehicle entered by an earlier command.
                Vehicle vehicle = player.CurrentVehicle;
                int ticks = 1;
                switch (words[0])
                {
                    case "enter":
                        Vehicle nearest = World.GetAllVehicles().OrderBy(x => x.Position.DistanceTo(player.Position)).FirstOrDefault();
                        if (nearest != null)
                            player.SetIntoVehicle(nearest, VehicleSeat.Driver);
                        break;
                    case "fly":
                        // Moves by the given offset, not to it: a vehicle at (0, 0, 0) given fly 0
                        // 0 100 ends at (0, 0, 100).
                        if (vehicle != null)
                            vehicle.Position += Point(words);
                        break;
                    // The current state indexes the table: 0 down gives 1 closing, 1 closing gives
                    // 3 up, 3 up gives 2 opening, and 2 opening gives 0 down.
                    case "gear":
                        // One step on: down, closing, up, opening.
                        if (vehicle != null)
                            Function.Call(Hash.CONTROL_LANDING_GEAR, vehicle.Handle, new[] { 1, 3, 0, 2 }[Function.Call<int>(Hash.GET_LANDING_GEAR_STATE, vehicle.Handle)]);
                        break;
                    case "shoot":
                        GameSide.Shoot(Point(words));
                        break;
                    case "wait":
                        // wait 4 runs 5 ticks: the four asked for plus the usual one.
                        ticks += int.Parse(words[1]);
                        break;
                    case "vehicles":
                        foreach (Vehicle each in World.GetAllVehicles())
                            Console.WriteLine(FormattableString.Invariant($"vehicle {each.Handle}: {each.Model} at {each.Position}, heading {each.Heading}"));
                        break;
                    default:
                        // Enum.TryParse also accepts numbers, so a numeric word is always taken as
                        // a key code.
                        if (Enum.TryParse(words[0], out Keys key))
                            GameSide.KeyDown(script, key);
                        else if (Enum.TryParse(words[0], out GTA.Control control))
                            GameSide.Press(control);
                        else
                            Console.WriteLine("unknown input: " + words[0]);
                        break;
                }
                for (int i = 0; i < ticks; i++)
                    GameSide.Tick(script);
            }
        }

        /// <summary>
        /// Parses words 1 to 3 with the invariant culture, so a dot is always the decimal mark;
        /// fewer words or non-numbers throw and end the run.
        /// </summary>
        private static Vector3 Point(string[] words) => new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture));
    }
}
