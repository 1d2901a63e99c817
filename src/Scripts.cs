/*
 * Static helpers built on native calls: ground height lookup, listing plane models, spawning
 * vehicles from a hash, a Model or a name, clearing vehicles, and posting an icon notification.
 * Each spawn overload loads the model, waits up to 1000 ms, calls the creation native and starts
 * the engine.
 */
using GTA;
using GTA.Native;
using System.Linq;
using System.Collections.Generic;
using System;
using GTA.Math;
using static GTA.Native.Function;

namespace AirFleet {
  public static class Scripts {
    /// <summary>
    /// X and Y come from coord and Z from the output argument; the call's bool result is not read.
    /// </summary>
    public static void GetGroundZfor3DCoord(Vector3 coord, out Vector3 result) {
      var outputArgument = new OutputArgument();
      Call<bool>((Hash)(-3961294264522207957L), coord.X, coord.Y, coord.Z, outputArgument);
      result = new Vector3(coord.X, coord.Y, outputArgument.GetResult<float>());
    }

    /// <summary>
    /// Goes through every VehicleHash enum value and keeps those the native check returns true for.
    /// </summary>
    public static List<VehicleHash> GetPlaneModels() {
      return (from VehicleHash x in Enum.GetValues(typeof(VehicleHash))
              where Call<bool>((Hash)(-6875718224626081570L), (int)x)
              select x).ToList();
    }

    public static Vehicle CreateVehicle(VehicleHash vehicleHash, Vector3 position, bool invincible = false, float heading = 0.0f, bool siren = false) {
      var model = new Model(vehicleHash);
      // Only this overload skips the request when the model is already loaded and in the CD image;
      // the other two always request.
      if(!model.IsLoaded || !model.IsInCdImage)
        model.Request(1000);
      var vehicle = Call<Vehicle>((Hash)(-5821517341465226832L), model.Hash, position.X, position.Y, position.Z, 0, 0, 0);
      Call((Hash)2980682187891773776L, vehicle.Handle, true);
      vehicle.IsInvincible = invincible;
      vehicle.Heading = heading;
      vehicle.SirenActive = siren;
      vehicle.EngineRunning = true;
      return vehicle;
    }

    public static Vehicle CreateVehicle(Model vehicletype, Vector3 position) {
      vehicletype.Request(1000);
      var vehicle = Call<Vehicle>((Hash)(-5821517341465226832L), vehicletype.Hash, position.X, position.Y, position.Z, 0, 0, 0);
      vehicle.EngineRunning = true;
      return vehicle;
    }

    public static void RemoveVehicles(Vector3 position) {
      // On foot, CurrentVehicle is null, so no handle matches and every vehicle is deleted.
      World.GetAllVehicles().Where(x => x.Handle != Game.Player.Character.CurrentVehicle?.Handle).ToList().ForEach(x => x.Delete());
      Call((Hash)(-6525995189862165600L), position.X, position.Y, position.Z, 100.0, 1, 0, 0, 0);
    }

    public static Vehicle CreateVehicle(string vehicletype, Vector3 position) {
      var model = new Model(vehicletype);
      model.Request(1000);
      var vehicle = Function.Call<Vehicle>((Hash)(-5821517341465226832L), model.Hash, position.X, position.Y, position.Z, 0, 0, 0);
      vehicle.EngineRunning = true;
      return vehicle;
    }

    /// <summary>
    /// These four calls must run in order: open with the "STRING" format, add the text, attach the
    /// icon twice with the "Airfleet" title, then post.
    /// </summary>
    public static void NotifyWithIcon(string text, string icon) {
      Call((Hash)2316831480196236324L, "STRING");
      Call((Hash)7789129354908300458L, text);
      Call((Hash)2075484565200204495L, icon, icon, false, 4, "Airfleet", "");
      Call((Hash)3375311854262816803L, false, true);
    }
  }
}
