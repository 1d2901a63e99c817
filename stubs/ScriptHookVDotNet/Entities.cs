// Stand-in for the game's script API: models and the entities of the world, as plain state with no physics.
using System;
using GTA.Math;
using GTA.Native;

namespace GTA
{
    public struct Model
    {
        public Model(int hash)
        {
            Hash = hash;
        }

        public Model(VehicleHash hash) : this((int)hash) { }
        public Model(PedHash hash) : this((int)hash) { }
        public Model(string name) : this(Function.HashKey(name)) { }

        public int Hash { get; }
        public bool IsLoaded => World.Loaded.Contains(Hash);
        public bool IsInCdImage => Enum.IsDefined(typeof(VehicleHash), (uint)Hash) || Enum.IsDefined(typeof(PedHash), (uint)Hash);

        /// <summary>
        /// Ignores the timeout, marks any hash as loaded at once and returns true, whereas in the
        /// game a request can time out and give false.
        /// </summary>
        public bool Request(int timeout)
        {
            World.Loaded.Add(Hash);
            return true;
        }

        public static implicit operator Model(VehicleHash hash) => new Model(hash);
        public static implicit operator Model(PedHash hash) => new Model(hash);
        public static bool operator ==(Model left, Model right) => left.Hash == right.Hash;
        public static bool operator !=(Model left, Model right) => left.Hash != right.Hash;
        public override bool Equals(object obj) => obj is Model other && this == other;
        public override int GetHashCode() => Hash;

        public override string ToString() => Enum.IsDefined(typeof(VehicleHash), (uint)Hash) ? ((VehicleHash)Hash).ToString()
            : Enum.IsDefined(typeof(PedHash), (uint)Hash) ? ((PedHash)Hash).ToString() : Hash.ToString();
    }

    public abstract class Entity
    {
        private Vector3 _position;
        private float _heading;

        protected Entity(Model model, Vector3 position)
        {
            Handle = ++World.LastHandle;
            Model = model;
            _position = position;
        }

        public int Handle { get; }
        public Model Model { get; }
        public virtual Vector3 Position { get => _position; set => _position = value; }
        public virtual float Heading { get => _heading; set => _heading = value; }
        /// <summary>
        /// Rotation, Velocity and Quaternion are only stored here: setting them neither turns nor
        /// moves the entity nor changes Heading, unlike in the game.
        /// </summary>
        public Vector3 Rotation { get; set; }
        public Vector3 Velocity { get; set; }
        public Quaternion Quaternion { get; set; }
        public bool IsInvincible { get; set; }
        /// <summary>
        /// Here an entity is in the air just when its z is above 1, not by the game's own test.
        /// </summary>
        public bool IsInAir => Position.Z > 1;
        public Vector3 ForwardVector => Turn(new Vector3(0, 1, 0));

        public bool Exists() => World.Entities.Contains(this);

        /// <summary>x to the right, y forward, z up; heading 0 faces +y and turns to the left.</summary>
        public Vector3 GetOffsetInWorldCoords(Vector3 offset) => Position + Turn(offset);

        private Vector3 Turn(Vector3 offset)
        {
            double heading = Heading * System.Math.PI / 180;
            float cos = (float)System.Math.Cos(heading), sin = (float)System.Math.Sin(heading);
            return new Vector3(offset.X * cos - offset.Y * sin, offset.X * sin + offset.Y * cos, offset.Z);
        }

        public void Delete()
        {
            if (World.Entities.Remove(this))
                World.Show($"{this} deleted");
        }

        /// <summary>
        /// Only prints; the entity stays in the world, whereas the game may remove it later.
        /// </summary>
        public void MarkAsNoLongerNeeded() => World.Show($"{this} released");

        public override string ToString() => $"{GetType().Name.ToLowerInvariant()} {Handle} ({Model})";
    }

    public sealed class Vehicle : Entity
    {
        internal Vehicle(Model model, Vector3 position) : base(model, position) { }

        public float Speed { get; set; }
        public bool EngineRunning { get; set; }
        public bool SirenActive { get; set; }
        public float EnginePowerMultiplier { get; set; }
        public bool IsDriveable => Exists();

        /// <summary>0 down, 1 closing, 2 opening, 3 up.</summary>
        internal int LandingGear { get; set; }

        public Ped GetPedOnSeat(VehicleSeat seat)
        {
            foreach (Entity entity in World.Entities)
                if (entity is Ped ped && ped.CurrentVehicle == this && ped.Seat == seat)
                    return ped;
            return null;
        }
    }

    public sealed class Ped : Entity
    {
        private Vehicle _vehicle;

        internal Ped(Model model, Vector3 position) : base(model, position) { }

        public int RelationshipGroup { get; set; }
        public bool BlockPermanentEvents { get; set; }
        public Vehicle CurrentVehicle => _vehicle != null && _vehicle.Exists() ? _vehicle : null;
        internal VehicleSeat Seat { get; private set; }
        public override Vector3 Position { get => CurrentVehicle?.Position ?? base.Position; set => base.Position = value; }
        public override float Heading { get => CurrentVehicle?.Heading ?? base.Heading; set => base.Heading = value; }

        public bool IsInVehicle() => CurrentVehicle != null;
        public bool IsInVehicle(Vehicle vehicle) => CurrentVehicle != null && CurrentVehicle == vehicle;

        public void SetIntoVehicle(Vehicle vehicle, VehicleSeat seat)
        {
            _vehicle = vehicle;
            Seat = seat;
            World.Show($"{this} enters {vehicle} in seat {seat}");
        }
    }
}
