/*
 * Checks the formation rules that the menu-driven tests do not reach, and the fallbacks of the INI
 * setting reader. Formation cases build the fleet directly from a lead vehicle, a fleet model and
 * a size, then count members and look for one known position. The settings test swaps out the INI
 * file beside the script assembly and restores it afterwards.
 */
using System.IO;
using System.Windows.Forms;
using AirFleet.Ini;
using GTA;
using GTA.Native;
using Xunit;
using Fleet = AirFleet.AirFleet;

namespace AirFleet.Tests
{
    public class RuleTests : ScriptTest
    {
        /// <summary>The layouts that no job test builds: one case for each branch.</summary>
        [Theory]
        [InlineData(VehicleHash.Jet, VehicleHash.Lazer, Fleet.FleetSize.Medium, 8, -138, 0)]
        [InlineData(VehicleHash.Titan, VehicleHash.Lazer, Fleet.FleetSize.Large, 4, 36, 30)]
        [InlineData(VehicleHash.Lazer, VehicleHash.CargoPlane, Fleet.FleetSize.Small, 4, 70, 10)]
        [InlineData(VehicleHash.Lazer, VehicleHash.Jet, Fleet.FleetSize.Medium, 8, 260, 0)]
        [InlineData(VehicleHash.Hydra, VehicleHash.Titan, Fleet.FleetSize.MediumLarge, 4, -50, 0)]
        [InlineData(VehicleHash.Lazer, VehicleHash.Lazer, Fleet.FleetSize.Large, 4, -13, 15)]
        public void FormationFollowsFleetModelBaseModelAndSize(VehicleHash fleetModel, VehicleHash baseModel, Fleet.FleetSize size, int members, float x, float y)
        {
            // The lead has the base model and sits at the origin, so member positions equal their
            // offsets.
            var lead = Function.Call<Vehicle>(Hash.CREATE_VEHICLE, new Model(baseModel).Hash, 0, 0, 0, 0, 0, 0);
            new Fleet(lead, fleetModel, size).InitializeFleet();
            // Plus one for the lead.
            Assert.Equal(members + 1, Vehicles.Length);
            Assert.Contains(Vehicles, vehicle => vehicle.Position == At(x, y, 0));
        }

        [Fact]
        public void SettingFallsBackToTheDefaultWhenFileSectionKeyOrValueIsAbsent()
        {
            // The file read is the one next to the assembly that holds Menu.
            string path = Path.Combine(Path.GetDirectoryName(typeof(Menu).Assembly.Location), "AirFleet.ini");
            string shipped = File.ReadAllText(path);
            try
            {
                // Other has a value that is not a key name.
                File.WriteAllText(path, "[KeyBinds]\nActivateScript = F9\nOther=Nothing\n");
                Assert.Equal(Keys.F9, INIHelper.GetConfigSetting("KeyBinds", "ActivateScript", Keys.F8));
                // An absent section, an absent key, an unreadable value and a missing file each
                // yield the given default, F8.
                Assert.Equal(Keys.F8, INIHelper.GetConfigSetting("ControllerBinds", "ActivateScript", Keys.F8));
                Assert.Equal(Keys.F8, INIHelper.GetConfigSetting("KeyBinds", "Missing", Keys.F8));
                Assert.Equal(Keys.F8, INIHelper.GetConfigSetting("KeyBinds", "Other", Keys.F8));
                File.Delete(path);
                Assert.Equal(Keys.F8, INIHelper.GetConfigSetting("KeyBinds", "ActivateScript", Keys.F8));
            }
            finally
            {
                // Restores the shipped file even when an assertion fails, since later tests read
                // it.
                File.WriteAllText(path, shipped);
            }
        }
    }
}
