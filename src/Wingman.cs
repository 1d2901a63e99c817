/*
 * Escort aircraft that copy a base vehicle with a delay. Each Update call first replays the base
 * state recorded 20 samples earlier onto the escort, then records the base's current state. It
 * also mirrors the base's landing gear and can draw smoke behind the escort. The constructor
 * spawns the vehicle before the ped, because CreatePed seats the ped in _vehicle.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.Collections.Generic;
using System.Linq;
using static GTA.Native.Function;

namespace AirFleet {
  public class Wingman {
    private List<float> _speedData = new List<float>();
    /// <summary>
    /// Index 0 holds offset world positions, 1 holds velocities and 2 holds rotations; all three
    /// grow and shrink in step with _speedData and _rotationData.
    /// </summary>
    private List<Vector3>[] _locationData = new List<Vector3>[3];
    private List<Quaternion> _rotationData = new List<Quaternion>();
    private Ped _ped;
    private Vehicle _vehicle;
    private Vehicle _baseVehicle;
    private Vector3 _position;
    private Vector3 _offset;
    private VehicleHash _vehicleType;
    private LandingGearState _gearState;
    private bool _smokeTrail;

    public Vector3 Position {
      get => _position;
      set => _position = value;
    }

    public Ped Ped {
      get => _ped;
      set => _ped = value;
    }

    public Vehicle Vehicle {
      get => _vehicle;
      set => _vehicle = value;
    }

    public Vehicle BaseVehicle {
      get => _baseVehicle;
      set => _baseVehicle = value;
    }

    public bool SmokeTrail {
      get => _smokeTrail;
      set => _smokeTrail = value;
    }


    public Wingman(Vehicle baseVehicle, VehicleHash vehicleType, Vector3 offset, bool smokeTrail = false, PedHash pedHash = PedHash.Execwhitemale01GMY) {
      _baseVehicle = baseVehicle;
      _vehicleType = vehicleType;
      _offset = offset;
      _position = _baseVehicle.GetOffsetInWorldCoords(_offset);
      _vehicle = Scripts.CreateVehicle(_vehicleType, _position, true, _baseVehicle.Heading);
      _ped = CreatePed(pedHash, _position);
      _smokeTrail = smokeTrail;
      _gearState = LandingGearState.Down;

      _locationData[0] = new List<Vector3>();
      _locationData[1] = new List<Vector3>();
      _locationData[2] = new List<Vector3>();
      _rotationData = new List<Quaternion>();
    }

    /// <summary>
    /// The model name is turned into an int hash by a native, cast to VehicleHash and passed to the
    /// main constructor.
    /// </summary>
    public Wingman(Vehicle baseVehicle, string vehicleType, Vector3 offset, bool smokeEnabled = false, PedHash pedHash = PedHash.Execwhitemale01GMY) : this(baseVehicle, (VehicleHash)Call<int>((Hash)(-3292914402564945716L), vehicleType), offset, smokeEnabled, pedHash) { }

    /// <summary>
    /// Update calls this before it appends a sample, so on call n the lists hold n-1 entries and
    /// nothing is replayed until call 22. At that point they hold 21 entries, the oldest is
    /// dropped, and Count-20 = 0 picks the oldest remaining sample.
    /// </summary>
    private void UpdateLocation(bool onGround = false) {
      foreach(var data in _locationData) {
        // Wait until more than 20 entries are recorded, then drop the oldest one
        if(data.Count <= 20)
          return;
        data.RemoveAt(0);
      }
      // Also remove 1 from speed and rotation data
      _speedData.RemoveAt(0);
      _rotationData.RemoveAt(0);

      _vehicle.Speed = _speedData.ElementAt(_speedData.Count - 20);
      _vehicle.Velocity = _locationData[1].ElementAt(_locationData[1].Count - 20);
      _vehicle.Rotation = _locationData[2].ElementAt(_locationData[2].Count - 20);
      _vehicle.Quaternion = _rotationData.ElementAt(_rotationData.Count - 20);
      // Scales with base speed; for example, 50 gives 0.05.
      _vehicle.EnginePowerMultiplier = _baseVehicle.Speed / 1000;
      if(onGround) {
        // Keeps the recorded X and Y but drops Z to the ground height there.
        Scripts.GetGroundZfor3DCoord(_locationData[0].ElementAt(_locationData[0].Count - 20), out var result);
        _vehicle.Position = result;
      } else {
        _vehicle.Position = _locationData[0].ElementAt(_locationData[0].Count - 20);
      }
    }

    public void Update(bool onGround = false) {
      UpdateLocation(onGround);
      _speedData.Add(_baseVehicle.Speed);
      _locationData[0].Add(_baseVehicle.GetOffsetInWorldCoords(_offset));
      _locationData[1].Add(_baseVehicle.Velocity);
      _locationData[2].Add(_baseVehicle.Rotation);
      _rotationData.Add(_baseVehicle.Quaternion);

      if(_smokeTrail)
        PlaySmokeFX();

      // Runs every frame, so gear changes on the base copy across with at most one frame of lag.
      CheckLandingGear();
    }

    private Ped CreatePed(PedHash hash, Vector3 position) {
      var model = new Model(hash);
      if(!model.IsLoaded || !model.IsInCdImage)
        model.Request(1000);
      Ped ped = World.CreatePed(hash, position);
      ped.RelationshipGroup = Game.Player.Character.RelationshipGroup;
      ped.BlockPermanentEvents = true;
      // Places the ped in the escort vehicle's driver's seat.
      Call((Hash)(-622889406250088899L), ped.Handle, _vehicle.Handle, (int)VehicleSeat.Driver);
      return ped;
    }

    private void CheckLandingGear() {
      // The native int is cast to LandingGearState by enum order: Down 0, Closing 1, Opening 2, Up
      // 3.
      var baseState = (LandingGearState)Call<int>((Hash)(-7273526934352366387L), _baseVehicle.Handle);
      var vehicleState = (LandingGearState)Call<int>((Hash)(-7273526934352366387L), _vehicle.Handle);
      // Only transitions are copied: Opening on the base sets the escort to Down and Closing sets
      // Closing; Down and Up send nothing.
      if(baseState == LandingGearState.Opening) {
        Call((Hash)(-3474317542302947979L), _vehicle.Handle, (int)LandingGearState.Down);
      } else if(baseState == LandingGearState.Closing) {
        Call((Hash)(-3474317542302947979L), _vehicle.Handle, (int)LandingGearState.Closing);
      }

      _gearState = baseState;
    }

    public void ChangeVehicleModel(VehicleHash newHash, bool updatePed = true) {
      var curPos = _vehicle.Position;
      _vehicle.Delete();
      // Uses the short overload defaults, so the new vehicle is not invincible and has heading 0.
      _vehicle = Scripts.CreateVehicle(newHash, curPos);
      if(updatePed)
        _ped.SetIntoVehicle(_vehicle, VehicleSeat.Driver);
    }

    public unsafe void FireWeapon(WeaponHash hash) {
      if(hash == WeaponHash.Unarmed)
        return;
      // When the weapon asset isn't loaded, it is requested and the script waits one frame per
      // pass until the check succeeds.
      if(!Call<bool>((Hash)3955096325251305710L, (int)hash)) {
        Call((Hash)6071771004139350467L, (int)hash);
        while(!Call<bool>((Hash)3955096325251305710L, (int)hash))
          GTA.Script.Wait(0);
      }
      var startOffset = new Vector3(0.6826f, 1.6707f, 0.3711f);
      var start = Call<Vector3>((Hash)1772715284438788168L, _ped.Handle, startOffset.X, startOffset.Y, startOffset.Z);
      var impact = new float[6];
      fixed(float* impactPtr = impact) {
        // The native writes into a six-float buffer through a pointer.
        Call((Hash)7803898169126431682L, _baseVehicle.GetPedOnSeat(VehicleSeat.Driver).Handle, impactPtr);
      }
      // X, Y and Z come from even indices 0, 2 and 4; the odd slots are skipped.
      Vector3 target = new Vector3(impact[0], impact[2], impact[4]);
      // An all-zero result fires nothing.
      if(target != new Vector3(0.0f, 0.0f, 0.0f)) {
        Call((Hash)(-8757719191175270612L), start.X, start.Y, start.Z, target.X, target.Y, target.Z, 15, 1, (int)hash, _ped.Handle, 1, 1, 3.21283687E+09f);
      }
    }

    private void PlaySmokeFX() {
      const string ptfx = "scr_carsteal4";
      const string effect = "scr_carsteal4_wheel_burnout";

      // The asset is requested but not waited on, so effects may only appear on later frames.
      if(!Call<bool>((Hash)(-8718333986571631532L), ptfx)) {
        Call((Hash)(-5184338789570016586L), ptfx);
      }
      // Calculate offsets behind the vehicle
      var pos1 = _vehicle.GetOffsetInWorldCoords(new Vector3(0.0f, -5f, 0));
      var pos2 = _vehicle.GetOffsetInWorldCoords(new Vector3(-5f, -5f, 0));
      var pos3 = _vehicle.GetOffsetInWorldCoords(new Vector3(5f, -5f, 0));

      // The asset and colour apply to the next effect started alone, so both are set before each.
      foreach(var pos in new[] { pos1, pos2, pos3 }) {
        Call((Hash)7798175403732277905L, ptfx);
        Call((Hash)2743882230916493922L, 200f, 0f, 0f);
        Call<int>((Hash)2671361570822135507L, effect, pos.X, pos.Y, pos.Z, 0, 0, 0, 1.0, 0, 0, 0);
      }
    }

    public void LeaveFormation() {
      var near = new Vector3(-1336f, -3044f, 13.9f);
      // Sends the ped, its vehicle, a fixed world point and the vehicle's model hash to a native;
      // the bool result is ignored.
      Call<bool>((Hash)(-2115941754365708377L), _ped.Handle, _vehicle.Handle, near.X, near.Y, near.Z, 60.0, 1, _vehicle.Model.Hash, 1, 786603, -1);
    }

    public enum LandingGearState {
      Down,
      Closing,
      Opening,
      Up
    }
  }
}
