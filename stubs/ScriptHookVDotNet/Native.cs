// Stand-in for the game's script API: native calls. The natives listed in Native() do their work on the
// stand-in's world; any other, or one given the handle of an entity that no longer exists, does nothing.
using System;
using System.Collections.Generic;
using GTA.Math;

namespace GTA.Native
{
    public class InputArgument
    {
        internal object Value;

        internal InputArgument(object value)
        {
            Value = value;
        }

        public static implicit operator InputArgument(int value) => new InputArgument(value);
        public static implicit operator InputArgument(uint value) => new InputArgument((int)value);
        public static implicit operator InputArgument(float value) => new InputArgument(value);
        public static implicit operator InputArgument(double value) => new InputArgument((float)value);
        public static implicit operator InputArgument(bool value) => new InputArgument(value);
        public static implicit operator InputArgument(string value) => new InputArgument(value);
        public static unsafe implicit operator InputArgument(void* value) => new InputArgument(new IntPtr(value));
    }

    public class OutputArgument : InputArgument
    {
        public OutputArgument() : base(null) { }

        public T GetResult<T>() => Value == null ? default(T) : (T)Value;
    }

    public static class Function
    {
        /// <summary>Half the size of each plane's bounding box.</summary>
        private static readonly Dictionary<VehicleHash, Vector3> Planes = new Dictionary<VehicleHash, Vector3>
        {
            { VehicleHash.Besra, new Vector3(6, 7, 2) },
            { VehicleHash.CargoPlane, new Vector3(36, 40, 12) },
            { VehicleHash.Hydra, new Vector3(8, 9, 3) },
            { VehicleHash.Jet, new Vector3(30, 34, 10) },
            { VehicleHash.Lazer, new Vector3(8, 10, 3) },
            { VehicleHash.Luxor, new Vector3(11, 12, 3) },
            { VehicleHash.Shamal, new Vector3(11, 12, 3) },
            { VehicleHash.Titan, new Vector3(25, 20, 7) }
        };

        private static string _notification;

        /// <summary>The asset and colour set for the next effect started, and for that one alone.</summary>
        private static object _effectAsset;
        private static Vector3 _effectColour;

        public static void Call(Hash hash, params InputArgument[] arguments) => Native(hash, arguments);

        public static T Call<T>(Hash hash, params InputArgument[] arguments)
        {
            object result = Native(hash, arguments);
            return result == null ? default(T) : (T)result;
        }

        /// <summary>The one-at-a-time hash of the lower-cased name, as the game hashes names.</summary>
        internal static int HashKey(string name)
        {
            uint hash = 0;
            foreach (char c in name.ToLowerInvariant())
            {
                hash += c;
                hash += hash << 10;
                hash ^= hash >> 6;
            }
            hash += hash << 3;
            hash ^= hash >> 11;
            hash += hash << 15;
            return (int)hash;
        }

        private static unsafe object Native(Hash hash, InputArgument[] arguments)
        {
            object[] a = Array.ConvertAll(arguments, x => x.Value);
            Entity entity = a.Length > 0 ? Find(a[0]) : null;
            Vehicle vehicle = entity as Vehicle;
            switch (hash)
            {
                case Hash.CREATE_VEHICLE:
                    return World.Add(new Vehicle(new Model((int)a[0]), At(a, 1)));
                case Hash.IS_THIS_MODEL_A_PLANE:
                    return Planes.ContainsKey((VehicleHash)(int)a[0]);
                case Hash.GET_GROUND_Z_FOR_3D_COORD:
                    // Here the ground is flat at height 0 and the call always succeeds; in the
                    // game the height follows the terrain and the call can fail.
                    arguments[3].Value = 0f;
                    return true;
                case Hash.GET_HASH_KEY:
                    return HashKey((string)a[0]);
                case Hash.SET_PED_INTO_VEHICLE:
                    (entity as Ped)?.SetIntoVehicle(Find(a[1]) as Vehicle, (VehicleSeat)(int)a[2]);
                    break;
                case Hash.GET_LANDING_GEAR_STATE:
                    return vehicle?.LandingGear;
                case Hash.CONTROL_LANDING_GEAR:
                    if (vehicle == null)
                        break;
                    // The gear jumps straight to the asked state and stays there, where in the
                    // game closing and opening go on to up and down over time.
                    vehicle.LandingGear = (int)a[1];
                    World.Show($"{vehicle} moves its landing gear to state {a[1]}");
                    break;
                case Hash.HAS_WEAPON_ASSET_LOADED:
                case Hash.HAS_NAMED_PTFX_ASSET_LOADED:
                    return World.Loaded.Contains(a[0]);
                case Hash.REQUEST_WEAPON_ASSET:
                case Hash.REQUEST_NAMED_PTFX_ASSET:
                    World.Loaded.Add(a[0]);
                    break;
                case Hash.GET_OFFSET_FROM_ENTITY_IN_WORLD_COORDS:
                    return entity?.GetOffsetInWorldCoords(At(a, 1));
                case Hash.GET_PED_LAST_WEAPON_IMPACT_COORD:
                    if (entity == null)
                        return null;
                    // Only the player ever has an impact here, the point aimed at, and true comes
                    // back only when it is nonzero; in the game any ped that fired can report
                    // where its shot landed.
                    Vector3 impact = entity == World.Player ? GameSide.AimedAt : default(Vector3);
                    float* floats = (float*)(IntPtr)a[1];
                    floats[0] = impact.X;
                    floats[2] = impact.Y;
                    floats[4] = impact.Z;
                    return impact != default(Vector3);
                case Hash.SHOOT_SINGLE_BULLET_BETWEEN_COORDS:
                    World.Show($"shot: {(WeaponHash)(int)a[8]} from {At(a, 0)} to {At(a, 3)}");
                    break;
                case Hash.USE_PARTICLE_FX_ASSET:
                    _effectAsset = a[0];
                    break;
                case Hash.SET_PARTICLE_FX_NON_LOOPED_COLOUR:
                    _effectColour = At(a, 0);
                    break;
                case Hash.START_PARTICLE_FX_NON_LOOPED_AT_COORD:
                    // An effect is found only in a loaded asset set for it; otherwise none starts.
                    if (World.Loaded.Contains(_effectAsset))
                        World.Show($"effect: {a[0]} from {_effectAsset} in colour {_effectColour} at {At(a, 1)}");
                    _effectAsset = null;
                    _effectColour = default(Vector3);
                    break;
                case Hash.TASK_VEHICLE_DRIVE_TO_COORD:
                    if (entity != null)
                        World.Show($"task: {entity} drives vehicle {a[1]} to {At(a, 2)}");
                    break;
                case Hash.CLEAR_AREA:
                    // Only printed here; in the game the area is actually cleared.
                    World.Show($"area cleared: {a[3]} around {At(a, 0)}");
                    break;
                case Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME:
                    _notification = (string)a[0];
                    break;
                case Hash._DRAW_NOTIFICATION:
                    World.Show("notification: " + _notification);
                    break;
                case Hash.IS_PED_SHOOTING:
                    return entity == World.Player && GameSide.Shooting;
                case Hash.GET_ENTITY_BONE_INDEX_BY_NAME:
                    // Every existing entity has bone index 0 here and its bones sit at its own
                    // position, where the game gives each bone its own index and place.
                    return entity == null ? null : (object)0;
                case Hash.GET_WORLD_POSITION_OF_ENTITY_BONE:
                    return entity?.Position;
                case Hash.GET_MODEL_DIMENSIONS:
                    Planes.TryGetValue((VehicleHash)(int)a[0], out Vector3 size);
                    // A model outside the plane table gets a box of zero size here, not its real
                    // one.
                    arguments[1].Value = size * -1;
                    arguments[2].Value = size;
                    break;
            }
            return null;
        }

        /// <summary>The existing entity with that handle, or null.</summary>
        private static Entity Find(object handle) => handle is int value ? World.Entities.Find(x => x.Handle == value) : null;

        private static Vector3 At(object[] a, int index) => new Vector3(Convert.ToSingle(a[index]), Convert.ToSingle(a[index + 1]), Convert.ToSingle(a[index + 2]));
    }
}
