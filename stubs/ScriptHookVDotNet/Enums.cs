// Stand-in for the game's script API: the models, weapons, controls, seats and natives that the script names.
namespace GTA
{
    /// <summary>Each value is the game's hash of the model's name.</summary>
    public enum VehicleHash : uint
    {
        Adder = 0xB779A091,
        Besra = 0x6CBD1D6D,
        Buzzard = 0x2F03547B,
        CargoPlane = 0x15F27762,
        Hydra = 0x39D6E83F,
        Jet = 0x3F119114,
        Lazer = 0xB39B0AE6,
        Luxor = 0x250B0C5E,
        Shamal = 0xB79C1BF5,
        Titan = 0x761E2AD3
    }

    /// <summary>Each value is the hash of a model's name.</summary>
    public enum PedHash : uint
    {
        Execwhitemale01GMY = 0x574364E0,
        FreemodeMale01 = 0x705E61F2
    }

    /// <summary>Each value is the hash of "weapon_" and the lower-cased name.</summary>
    public enum WeaponHash : uint
    {
        Unarmed = 0xA2719263,
        RPG = 0xB1CA77B1,
        Firework = 0x7F7497E5,
        Hydraminigun = 0x69D6C370,
        Nightshark = 0x4ABEAEBA,
        Seabreeze = 0x2A566786
    }

    public enum Control
    {
        ScriptRS,
        FrontendUp,
        FrontendDown,
        FrontendLeft,
        FrontendRight,
        FrontendAccept,
        FrontendCancel
    }

    public enum VehicleSeat
    {
        Driver = -1
    }
}

namespace GTA.Native
{
    public enum Hash : long
    {
        CREATE_VEHICLE = unchecked((long)0xAF35D0D2583051B0),
        IS_THIS_MODEL_A_PLANE = unchecked((long)0xA0948AB42D7BA0DE),
        GET_GROUND_Z_FOR_3D_COORD = unchecked((long)0xC906A7DAB05C8D2B),
        GET_HASH_KEY = unchecked((long)0xD24D37CC275948CC),
        SET_PED_INTO_VEHICLE = unchecked((long)0xF75B0D629E1C063D),
        GET_LANDING_GEAR_STATE = unchecked((long)0x9B0F3DCA3DB0F4CD),
        CONTROL_LANDING_GEAR = unchecked((long)0xCFC8BE9A5E1FE575),
        HAS_WEAPON_ASSET_LOADED = 0x36E353271F0E90EE,
        REQUEST_WEAPON_ASSET = 0x5443438F033E29C3,
        GET_OFFSET_FROM_ENTITY_IN_WORLD_COORDS = 0x1899F328B0E12848,
        GET_PED_LAST_WEAPON_IMPACT_COORD = 0x6C4D0409BA1A2BC2,
        SHOOT_SINGLE_BULLET_BETWEEN_COORDS = unchecked((long)0x867654CBC7606F2C),
        HAS_NAMED_PTFX_ASSET_LOADED = unchecked((long)0x8702416E512EC454),
        REQUEST_NAMED_PTFX_ASSET = unchecked((long)0xB80D8756B4668AB6),
        USE_PARTICLE_FX_ASSET = 0x6C38AF3693A69A91,
        SET_PARTICLE_FX_NON_LOOPED_COLOUR = 0x26143A59EF48B262,
        START_PARTICLE_FX_NON_LOOPED_AT_COORD = 0x25129531F77B9ED3,
        TASK_VEHICLE_DRIVE_TO_COORD = unchecked((long)0xE2A2AA2F659D77A7),
        CLEAR_AREA = unchecked((long)0xA56F01F3765B93A0),
        _SET_NOTIFICATION_TEXT_ENTRY = 0x202709F4C58A0424,
        ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME = 0x6C188BE134E074AA,
        _SET_NOTIFICATION_MESSAGE = 0x1CCD9A37359072CF,
        _DRAW_NOTIFICATION = 0x2ED7843F8F801023,
        IS_PED_SHOOTING = 0x34616828CD07F1A1,
        GET_ENTITY_BONE_INDEX_BY_NAME = unchecked((long)0xFB71170B7E76ACBA),
        GET_WORLD_POSITION_OF_ENTITY_BONE = 0x44A8FCB8ED227738,
        GET_MODEL_DIMENSIONS = 0x03E8D3D5F549087A,
        // Named by the script but not served here: calls to them do nothing.
        SET_MINIMAP_ROTATION_ALIGNED,
        DISPLAY_AIRSTRIKE_ICON
    }
}
