/*
 * Loads the keyboard key and controller control that toggle the menu from the KeyBinds and
 * ControllerBinds settings, passing F8 and ScriptRS as fallbacks.
 */
using System.Windows.Forms;
using AirFleet.Ini;
using GTA;

namespace AirFleet
{
    public static class Config
    {
        #region Fields

        public static readonly Keys ActivationKey = INIHelper.GetConfigSetting("KeyBinds", "ActivateScript", Keys.F8);
        public static readonly GTA.Control ControllerActivation = INIHelper.GetConfigSetting("ControllerBinds", "ActivateScript", GTA.Control.ScriptRS);

        #endregion
    }
}
