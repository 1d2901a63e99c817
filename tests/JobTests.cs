/*
 * Drives the fleet script through its menu and game ticks, then checks what it shows and what the
 * world holds. Menu work goes through Choose and Do from the base class, which press keys or
 * controls, tick, and return the text shown since the last read. FleetUp builds a default fleet
 * with the player in the lead plane. Fly moves that plane one unit forward per update, so wingman
 * positions can be traced against the lead's path. Lines filters the shown text by prefix to count
 * output per wingman.
 */
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Native;
using Xunit;

namespace AirFleet.Tests
{
    public class JobTests : ScriptTest
    {
        /// <summary>
        /// Positions of the main menu items, in order. Choose turns the gap from the last chosen
        /// index into FrontendDown presses modulo 7, so these must match the menu's order.
        /// </summary>
        private const int BasePlane = 0, FleetPlane = 1, FleetSize = 2, FleetWeapon = 3, SmokeTrail = 4, ToggleFleet = 5, RemoveVehicles = 6;

        /// <summary>Toggle Fleet on foot, then the player takes the lead plane.</summary>
        private Vehicle FleetUp(float altitude = 0)
        {
            Choose(ToggleFleet);
            Vehicle lead = Vehicles[0];
            Player.SetIntoVehicle(lead, VehicleSeat.Driver);
            // The lead is moved after spawning so tests can set its altitude; on foot it spawns at
            // (0, 7, 0), as the base plane test checks.
            lead.Position = At(0, 7, altitude);
            // Discards the setup output so the next read holds only what the test itself triggers.
            Shown();
            return lead;
        }

        /// <summary>Updates the fleet that many times, the lead plane one further ahead each time.</summary>
        private string Fly(Vehicle lead, int updates)
        {
            string shown = string.Empty;
            for (int update = 0; update < updates; update++)
            {
                // Moving before each tick gives the lead a path of y = 8, 9, 10 and so on from its
                // start at y = 7, which the replay tests read back.
                lead.Position += At(0, 1, 0);
                shown += Tick();
            }
            return shown;
        }

        /// <summary>
        /// An empty start keeps every line.
        /// </summary>
        private static string[] Lines(string shown, string start) => shown.Split('\n').Where(x => x.StartsWith(start)).ToArray();

        [Fact]
        public void ConfiguredKeyAndControllerButtonOpenAndCloseTheMenu()
        {
            // F8 and ScriptRS each open the menu. The same input again closes it, so the following
            // FrontendDown draws nothing, and F9 draws nothing either.
            Assert.Contains("> Select Base Plane", Do(Keys.F8));
            Assert.Equal("", Do(Keys.F8, GTA.Control.FrontendDown));
            Assert.Contains("> Select Base Plane", Do(GTA.Control.ScriptRS));
            Assert.Equal("", Do(GTA.Control.ScriptRS, GTA.Control.FrontendDown, Keys.F9));
        }

        [Fact]
        public void BasePlaneListHoldsPlanesAndThePickedOneIsSpawned()
        {
            string list = Do(Keys.F8, GTA.Control.FrontendAccept);
            Assert.Contains("== Select Base Plane ==", list);
            Assert.Contains("Lazer", list);
            // Adder and Buzzard are game vehicles that the list leaves out.
            Assert.DoesNotContain("Adder", list);
            Assert.DoesNotContain("Buzzard", list);

            string picked = Do(GTA.Control.FrontendDown, GTA.Control.FrontendAccept, GTA.Control.FrontendDown, GTA.Control.FrontendAccept);
            Assert.Contains("subtitle: New Model: Hydra", picked);
            // Only the last drawn list is searched, and exactly one of its items may carry the
            // tick mark.
            Assert.Single(Lines(picked.Substring(picked.LastIndexOf("==")), ""), x => x.Contains("[Tick]"));
            Assert.Contains("> Hydra [Tick]", picked);

            // Two cancels close the list and then the main menu, the state Choose starts from.
            Do(GTA.Control.FrontendCancel, GTA.Control.FrontendCancel);
            Choose(ToggleFleet);
            Assert.Equal(At(0, 7, 0), Vehicles[0].Position);
            Assert.Equal(new Model(VehicleHash.Hydra), Vehicles[0].Model);
        }

        [Fact]
        public void FleetPlaneSetsTheNextFleetOrSwapsTheFlyingOne()
        {
            // Accept opens the plane list, the second accept picks its first entry, and cancel
            // returns before Choose closes the menu.
            Assert.Contains("New Model: CargoPlane", Choose(FleetPlane, GTA.Control.FrontendAccept, GTA.Control.FrontendAccept, GTA.Control.FrontendCancel));
            Choose(ToggleFleet);
            Assert.Equal(4, Vehicles.Count(x => x.Model == VehicleHash.CargoPlane));
            // CargoPlane wingmen sit farther out than a Lazer's 25 units, here 300 to the left.
            Assert.Contains(Vehicles, x => x.Position == At(-300, 7, 0));

            // Picking the next entry while the fleet is up replaces every wingman with a crewed
            // Luxor.
            Choose(FleetPlane, GTA.Control.FrontendAccept, GTA.Control.FrontendDown, GTA.Control.FrontendAccept, GTA.Control.FrontendCancel);
            Assert.Equal(4, Vehicles.Count(x => x.Model == VehicleHash.Luxor));
            Assert.Equal(0, Vehicles.Count(x => x.Model == VehicleHash.CargoPlane));
            Assert.True(Vehicles.Where(x => x.Model == VehicleHash.Luxor).All(x => x.GetPedOnSeat(VehicleSeat.Driver) != null));

            // After toggling off and on again, the Luxor choice carries over to the next fleet.
            Choose(ToggleFleet, GTA.Control.FrontendAccept, GTA.Control.FrontendAccept);
            Assert.Equal(4, Vehicles.Count(x => x.Model == VehicleHash.Luxor));
        }

        [Fact]
        public void FleetSizeSetsTheNextLayoutOnlyWhileNoFleetIsUp()
        {
            Assert.Contains("subtitle: New Size: 2", Choose(FleetSize, GTA.Control.FrontendRight));
            Choose(ToggleFleet);
            // Size 2 gives eight wingmen plus the lead.
            Assert.Equal(9, Vehicles.Length);
            Assert.Contains(Vehicles, x => x.Position == At(-49, 7, 0));
            // The refusal shows that size is fixed once the fleet exists.
            Assert.Contains("subtitle: Fleet must be disabled to change size.", Choose(FleetSize, GTA.Control.FrontendRight));
        }

        [Fact]
        public void FleetWeaponIsWhatTheWingmenShoot()
        {
            FleetUp();
            Assert.Contains("subtitle: New Weapon: Firework", Choose(FleetWeapon, GTA.Control.FrontendRight, GTA.Control.FrontendRight));
            GameSide.Shoot(At(10, 20, 30));
            // One shot per wingman.
            Assert.Equal(4, Lines(Tick(), "shot: Firework from").Length);
        }

        [Fact]
        public void SmokeTrailPlaysBehindEachWingmanEveryTick()
        {
            FleetUp(100);
            Assert.Contains("subtitle: Smoke True", Choose(SmokeTrail));
            // Twelve effects for four wingmen is three per wingman each tick.
            Assert.Equal(12, Lines(Tick(), "effect: scr_carsteal4_wheel_burnout from scr_carsteal4 in colour (200, 0, 0) at").Length);
            // The next tick repeats them with no new menu action.
            Assert.Equal(12, Lines(Tick(), "effect: ").Length);
        }

        [Fact]
        public void ToggleFleetFormsAroundThePlayersPlaneThenSendsAirborneWingmenOff()
        {
            // Putting the player in a plane at height 200 first makes the fleet form around that
            // plane instead of spawning a lead.
            var own = Function.Call<Vehicle>(Hash.CREATE_VEHICLE, new Model(VehicleHash.Hydra).Hash, 0, 0, 200f, 0, 0, 0);
            Player.SetIntoVehicle(own, VehicleSeat.Driver);
            Assert.Contains("notification: ~w~Fleet Initialized", Choose(ToggleFleet));
            // Wingmen sit 25 units to either side and two at (±13, 15), all at the lead's
            // altitude.
            Assert.Equal(new[] { At(0, 0, 200), At(-25, 0, 200), At(25, 0, 200), At(13, 15, 200), At(-13, 15, 200) }, Vehicles.Select(x => x.Position));
            Assert.True(Vehicles.All(x => x.GetPedOnSeat(VehicleSeat.Driver) != null));

            string off = Choose(ToggleFleet);
            // In the air, the four pilots are tasked away and every plane stays in the world.
            Assert.Equal(4, Lines(off, "task: ped").Length);
            Assert.Contains("notification: ~w~Fleet Disabled!", off);
            Assert.Equal(5, Vehicles.Length);
        }

        [Fact]
        public void ToggleFleetAgainOnTheGroundDeletesTheWingmen()
        {
            FleetUp();
            string off = Choose(ToggleFleet);
            // On the ground no tasks are given; the four pilots are deleted and only the lead
            // remains.
            Assert.DoesNotContain("task:", off);
            Assert.Equal(4, Lines(off, "ped ").Count(x => x.EndsWith("deleted")));
            Assert.Equal(new[] { At(0, 7, 0) }, Vehicles.Select(x => x.Position));
        }

        [Fact]
        public void WingmenReplayTheLeaderTwentyUpdatesBackAtTheirOffsets()
        {
            Vehicle lead = FleetUp(100);
            // Through 21 updates the first wingman holds its formation spot (-25, 7, 0). On update
            // 22 it takes the lead's position from update 2, (0, 9, 100), shifted 25 to the left.
            Fly(lead, 21);
            Assert.Equal(At(-25, 7, 0), Vehicles[1].Position);
            Fly(lead, 1);
            Assert.Equal(At(-25, 9, 100), Vehicles[1].Position);

            // With the lead dropped to height 5, the next update puts the wingman at the update-3
            // point (0, 10) at its offset, with height 0 rather than the recorded 100.
            lead.Position = At(0, 29, 5);
            Tick();
            Assert.Equal(At(-25, 10, 0), Vehicles[1].Position);

            // Gear state follows the lead one tick later: closing gives 1 and opening gives 0.
            Function.Call(Hash.CONTROL_LANDING_GEAR, lead.Handle, (int)Wingman.LandingGearState.Closing);
            Tick();
            Assert.Equal(1, Function.Call<int>(Hash.GET_LANDING_GEAR_STATE, Vehicles[1].Handle));
            Function.Call(Hash.CONTROL_LANDING_GEAR, lead.Handle, (int)Wingman.LandingGearState.Opening);
            Tick();
            Assert.Equal(0, Function.Call<int>(Hash.GET_LANDING_GEAR_STATE, Vehicles[1].Handle));
        }

        [Fact]
        public void AWingmanDroppedLeavesTheNextOneInStep()
        {
            Vehicle lead = FleetUp(100);
            Fly(lead, 22);
            Vehicle first = Vehicles[1], second = Vehicles[2];
            Assert.Equal(At(25, 9, 100), second.Position);

            // A wingman deleted outside the script is noticed on the next update, which reports it
            // released.
            first.Delete();
            Assert.Contains($"vehicle {first.Handle} (Lazer) released", Fly(lead, 1));
            // The second wingman still advances one step, so its replay is unaffected.
            Assert.Equal(At(25, 10, 100), second.Position);
        }

        [Fact]
        public void WingmenFireAtWhereThePlayerAimsFromTheirPilots()
        {
            FleetUp();
            // The starting weapon fires nothing.
            GameSide.Shoot(At(10, 20, 30));
            Assert.DoesNotContain("shot:", Tick());

            Choose(FleetWeapon, GTA.Control.FrontendRight);
            // Aiming at the origin gives no shots.
            GameSide.Shoot(At(0, 0, 0));
            Assert.DoesNotContain("shot:", Tick());

            GameSide.Shoot(At(10, 20, 30));
            string[] shots = Lines(Tick(), "shot: RPG");
            Assert.Equal(4, shots.Length);
            // Shots start near the left wingman's spot (-25, 7, 0), not exactly on it.
            Assert.Contains("shot: RPG from (-24.32, 8.67, 0.37) to (10, 20, 30)", shots);
        }

        [Fact]
        public void RemoveVehiclesKeepsThePlayersPlaneAndTheFleetDropsTheRest()
        {
            Vehicle lead = FleetUp(100);
            // An extra vehicle outside the fleet, for the clear to remove.
            Function.Call(Hash.CREATE_VEHICLE, new Model(VehicleHash.Adder).Hash, 50, 50, 0f, 0, 0, 0);
            string removed = Choose(RemoveVehicles);
            // The clear is centred on the lead at (0, 7, 100) with range 100.
            Assert.Contains("area cleared: 100 around (0, 7, 100)", removed);
            Assert.Equal(new[] { lead }, Vehicles);
            // The four wingmen are reported released.
            Assert.Equal(4, Lines(removed, "vehicle ").Count(x => x.EndsWith("released")));
        }
    }
}
