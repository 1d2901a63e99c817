/*
 * Builds and runs a group of Wingman members placed at fixed offsets around a base vehicle.
 * InitializeFleet chooses a set of offsets from the fleet model, the base vehicle's model and the
 * size, and creates one Wingman per offset. Update then drives every member each tick while the
 * player sits in the base vehicle, drops members whose vehicle is wrecked, and makes them fire the
 * chosen weapon whenever the player shoots. The setters change stored options between builds.
 * DestroyFleet either calls LeaveFormation on members or deletes them, then empties the list so a
 * new build can run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;

namespace AirFleet
{
    /// <summary>
    /// Holds the base vehicle, the member list and the build options. Members are added only by
    /// InitializeFleet and are removed by Update or DestroyFleet.
    /// </summary>
    public class AirFleet
    {
        #region Fields

        /// <summary>
        /// Vehicle the formation is built around. It may be null until SetBaseVehicle is called,
        /// and InitializeFleet does nothing while it is null.
        /// </summary>
        private Vehicle _baseVehicle;
        /// <summary>
        /// Live members. A count above zero blocks a second InitializeFleet and any size change.
        /// </summary>
        private readonly List<Wingman> _fleetMembers;
        private VehicleHash _fleetModel;
        /// <summary>
        /// Weapon each member fires when the player shoots. It starts as Unarmed.
        /// </summary>
        private WeaponHash _fleetWeapon;
        /// <summary>
        /// Set at the end of InitializeFleet and cleared by DestroyFleet. It also decides whether
        /// DestroyFleet keeps airborne members.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Smoke setting handed to members when they are built.
        /// </summary>
        private bool _smokeTrails;
        /// <summary>
        /// Picks the layout in InitializeFleet only. SetFleetSize refuses to change it while
        /// members exist.
        /// </summary>
        private FleetSize _size;

        #endregion

        /// <summary>
        /// The integer values 1 to 4 appear in the subtitle that SetFleetSize shows. Only Small and
        /// Medium have cases of their own in InitializeFleet; MediumLarge and Large take the
        /// default layout.
        /// </summary>
        public enum FleetSize
        {
            Small = 1,
            Medium = 2,
            MediumLarge = 3,
            Large = 4
        }

        #region Properties

        public Vehicle BaseVehicle => _baseVehicle;
        public VehicleHash FleetModel => _fleetModel;
        /// <summary>
        /// The public setter lets callers change the flag without building or destroying any
        /// members.
        /// </summary>
        public bool Initialized
        {
            get { return _initialized; }
            set { _initialized = value; }
        }

        public bool SmokeTrailEnabled
        {
            get { return _smokeTrails; }
            set { _smokeTrails = value; }
        }
        public FleetSize Size => _size;

        #endregion

        /// <summary>
        /// Stores the options without creating any members. The weapon starts as Unarmed, and
        /// Initialized stays false until InitializeFleet runs.
        /// </summary>
        public AirFleet(Vehicle baseVehicle, VehicleHash fleetModel, FleetSize size, bool smokeTrails = false)
        {
            _fleetMembers = new List<Wingman>();

            _baseVehicle = baseVehicle;
            _fleetModel = fleetModel;
            _fleetWeapon = WeaponHash.Unarmed;
            _smokeTrails = smokeTrails;
            _size = size;
        }

        public void InitializeFleet()
        {
            // Returns when members already exist or there is no base vehicle, so a repeat call
            // adds no second formation.
            if (_fleetMembers.Count() > 0 || _baseVehicle == null)
                return;

            Tuple<Vector3, Vector3> dimensions = Utils.GetDimensions(_fleetModel);
            Vector3 radius = dimensions.Item2*5;

            // Three layout tiers are tested in order. The widest is used when the fleet model is
            // Jet, Titan or CargoPlane, a middle one when only the base vehicle is one of those,
            // and a tight one otherwise. Every offset has z = 0 and comes in a pair mirrored in x.
            if (_fleetModel == VehicleHash.Jet || _fleetModel == VehicleHash.Titan ||
                _fleetModel == VehicleHash.CargoPlane)
            {
                switch (_size)
                {
                    case FleetSize.Small:
                        // Wide tier, Small: two members at x = ±300, y = 0 and two at x = ±76, y =
                        // 90, four in all.
                        _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(-300f, 0f, 0f),
                            _smokeTrails, PedHash.FreemodeMale01));
                        _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(300f, 0f, 0f), _smokeTrails,
                            PedHash.FreemodeMale01));
                        _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(76f, 90f, 0f),
                            _smokeTrails, PedHash.FreemodeMale01));
                        _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(-76f, 90f, 0f),
                            _smokeTrails, PedHash.FreemodeMale01));
                        break;
                    case FleetSize.Medium:
                        // Medium builds eight members: pairs at x = ±76 and ±114 on the y = 70
                        // row, and at x = ±90 and ±138 on the y = 0 row.
                        _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(76f, 70f, 0f),
                            _smokeTrails, PedHash.FreemodeMale01));
                        _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(-76f, 70f, 0f),
                            _smokeTrails, PedHash.FreemodeMale01));
                        _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(-90f, 0f, 0f),
                            _smokeTrails, PedHash.FreemodeMale01));
                        _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(90f, 0f, 0f), _smokeTrails,
                            PedHash.FreemodeMale01));
                        _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(114f, 70f, 0f), _smokeTrails,
                            PedHash.FreemodeMale01));
                        _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(-114f, 70f, 0f),
                            _smokeTrails, PedHash.FreemodeMale01));
                        _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(138f, 0f, 0f),
                            _smokeTrails, PedHash.FreemodeMale01));
                        _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(-138f, 0f, 0f),
                            _smokeTrails, PedHash.FreemodeMale01));
                        break;
                    default:
                        // MediumLarge and Large land here: four members at x = ±50, y = 0 and at x
                        // = ±36, y = 30.
                        _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(-50f, 0f, 0f),
                            _smokeTrails, PedHash.FreemodeMale01));
                        _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(50f, 0f, 0f),
                            _smokeTrails, PedHash.FreemodeMale01));
                        _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(36f, 30f, 0f),
                            _smokeTrails, PedHash.FreemodeMale01));
                        _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(-36f, 30f, 0f),
                            _smokeTrails, PedHash.FreemodeMale01));
                        break;
                }
            }
            else
            {
                // The fleet model is not one of the three large ones, but the base vehicle is, so
                // the offsets are wider than in the tight tier below.
                if (_baseVehicle?.Model == VehicleHash.Jet || _baseVehicle?.Model == VehicleHash.Titan ||
                    _baseVehicle?.Model == VehicleHash.CargoPlane)
                {
                    switch (_size)
                    {
                        case FleetSize.Small:
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(-70f, 10f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(70f, 10f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(36f, 40f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(-36f, 40f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            break;
                        case FleetSize.Medium:
                            // Eight members: x = ±56 and ±220 at y = 90, and x = ±160 and ±260 at
                            // y = 0.
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(56f, 90f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(-56f, 90f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(-160f, 0f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(160f, 0f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(220f, 90f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(-220f, 90f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(260f, 0f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(-260f, 0f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            break;
                        default:
                            // Same four offsets as the wide tier's default.
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(-50f, 0f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(50f, 0f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(36f, 30f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(-36f, 30f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            break;
                    }
                }
                else
                {
                    // Tight tier, used when neither the fleet model nor the base vehicle is Jet,
                    // Titan or CargoPlane.
                    switch (_size)
                    {
                        case FleetSize.Small:
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(-25f, 0f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(25f, 0f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(13f, 15f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(-13f, 15f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            break;

                        case FleetSize.Medium:
                            // Worked example: x runs 13, 25, 37, 49 in steps of 12 while y
                            // alternates 15, 0, 15, 0. Each point is mirrored to negative x,
                            // giving a staggered line of eight.
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(13f, 15f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(-13f, 15f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(-25f, 0f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(25f, 0f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(37f, 15f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(-37f, 15f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(49f, 0f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(-49f, 0f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            break;

                        default:
                            // Same four offsets as Small in this tier.
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(-25f, 0f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(25f, 0f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(13f, 15f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            _fleetMembers.Add(new Wingman(_baseVehicle, _fleetModel, new Vector3(-13f, 15f, 0f),
                                _smokeTrails, PedHash.FreemodeMale01));
                            break;
                    }
                }
            }

            // Reached only after members were added; the early return at the top leaves the flag
            // untouched.
            _initialized = true;
        }

        /// <summary>
        /// Each member leaves formation when the base vehicle exists, is airborne and the fleet was
        /// initialized; otherwise its ped and vehicle are deleted. The list is cleared in both
        /// cases, so members that left formation are no longer updated or fired by this class.
        /// _initialized is reset only after the loop, because the loop reads it.
        /// </summary>
        public void DestroyFleet()
        {
            foreach (Wingman fleetMember in _fleetMembers)
            {
                if ((_baseVehicle != null) && (_baseVehicle.IsInAir && _initialized))
                {
                    fleetMember.LeaveFormation();
                    continue;
                }

                fleetMember.Ped.Delete();
                fleetMember.Vehicle.Delete();
            }
            _fleetMembers.Clear();
            _initialized = false;
        }

        public void Update()
        {
            // Work happens only while the base vehicle exists, the player is inside it and it is
            // still driveable. Otherwise no member is updated this tick.
            if (_baseVehicle != null && Game.Player.Character.IsInVehicle(_baseVehicle) && _baseVehicle.IsDriveable)
            {
                Vector3 groundZ;
                // Ground point under the base vehicle, compared below against the two named bones.
                Scripts.GetGroundZfor3DCoord(_baseVehicle.Position, out groundZ);

                int leftGearUp = Function.Call<int>(Hash.GET_ENTITY_BONE_INDEX_BY_NAME, _baseVehicle.Handle, "gear_lm1");
                int rightGearUp = Function.Call<int>(Hash.GET_ENTITY_BONE_INDEX_BY_NAME, _baseVehicle.Handle, "gear_rm1");
                Vector3 leftGearUpCoord = Function.Call<Vector3>(Hash.GET_WORLD_POSITION_OF_ENTITY_BONE, _baseVehicle.Handle, leftGearUp);
                Vector3 rightGearUpCoord = Function.Call<Vector3>(Hash.GET_WORLD_POSITION_OF_ENTITY_BONE, _baseVehicle.Handle, rightGearUp);
                // True when either bone is within 10 units of the ground point. For example, a
                // bone 8 units away gives 8 < 10, so onGround is true. One value is computed per
                // tick and shared by every member's Update.
                bool onGround = (leftGearUpCoord.DistanceTo(groundZ) < 10 || rightGearUpCoord.DistanceTo(groundZ) < 10);

                for (int i = 0; i < _fleetMembers.Count; i++)
                {
                    // A member whose vehicle is no longer driveable has that vehicle released to
                    // the game and is dropped from the list.
                    if (!_fleetMembers[i].Vehicle.IsDriveable)
                    {
                        _fleetMembers[i].Vehicle.MarkAsNoLongerNeeded();
                        // After RemoveAt the next member shifts into index i, so i steps back
                        // and that member is still updated this tick.
                        _fleetMembers.RemoveAt(i--);
                        continue;
                    }
                    _fleetMembers[i].Update(onGround);
                }

                // Checked on every tick, so members fire once per tick for as long as the player
                // ped is shooting.
                if (Function.Call<bool>(Hash.IS_PED_SHOOTING, Game.Player.Character.Handle))
                {
                    UpdateFleetPlaneAmmo();
                }
            }
        }

        /// <summary>
        /// The stored model changes, for the next InitializeFleet; each wingman flying also swaps
        /// its own vehicle.
        /// </summary>
        public void SetFleetModel(VehicleHash hash)
        {
            _fleetModel = hash;
            foreach (Wingman wingman in _fleetMembers)
            {
                // The second argument is whether the member's ped still exists.
                wingman.ChangeVehicleModel(hash, wingman.Ped.Exists());
            }

            UI.ShowSubtitle($"New Model: {Enum.GetName(typeof(VehicleHash), hash)}");
        }

        public void SetFleetSmoke(bool toggle)
        {
            // With no members, nothing changes and no subtitle is shown.
            if (_fleetMembers.Count() < 1)
                return;

            foreach (Wingman wingman in _fleetMembers)
            {
                // Only current members change. _smokeTrails, which InitializeFleet passes to new
                // members, keeps its value.
                wingman.SmokeTrail = toggle;
            }

            UI.ShowSubtitle($"Smoke {toggle}");
        }

        public void SetFleetSize(FleetSize size)
        {
            // Size applies only when the fleet is built, so it changes only while no member exists.
            if (_fleetMembers.Count() > 0)
            {
                UI.ShowSubtitle("Fleet must be disabled to change size.");
                return;
            }

            _size = size;
            // Shows the numeric value, for example 2 for Medium.
            UI.ShowSubtitle($"New Size: {(int)size}");
        }

        public void SetFleetWeapon(WeaponHash hash)
        {
            // Read by UpdateFleetPlaneAmmo, so the new weapon is used from the next shot without a
            // rebuild.
            _fleetWeapon = hash;
            UI.ShowSubtitle($"New Weapon: {Enum.GetName(typeof(WeaponHash), hash)}");
        }

        public void SetBaseVehicle(Vehicle vehicle)
        {
            // Only the stored reference changes. Members already built keep the vehicle they were
            // given, while the new one is used by Update and by the next InitializeFleet.
            _baseVehicle = vehicle;
        }

        /// <summary>
        /// Calls FireWeapon on every member, in list order, with the current weapon.
        /// </summary>
        private void UpdateFleetPlaneAmmo()
        {
            foreach (Wingman wingman in _fleetMembers)
            {
                wingman.FireWeapon(_fleetWeapon);
            }
        }
    }
}
