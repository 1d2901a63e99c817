/*
 * Runs as a game script that owns one fleet and a NativeUI menu for it. The constructor builds the
 * main menu and two model submenus, then hooks the tick and key events. Each tick checks the
 * controller binding, updates the fleet and processes the menus. Menu events forward choices to
 * the fleet setters. The Toggle Fleet item either picks or spawns a base plane and builds the
 * fleet, or destroys it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GTA;
using GTA.Native;
using NativeUI;

namespace AirFleet
{
    public class Menu : Script
    {
        #region Fields

        private AirFleet _mainFleet;
        /// <summary>
        /// Model spawned as the base when the player is not in a plane at toggle time.
        /// </summary>
        private VehicleHash _baseModel;
        private readonly MenuPool _menuPool;
        private readonly UIMenu _mainMenu;

        private readonly UIMenu _baseModelMenu;
        private readonly UIMenu _fleetModelMenu;

        #endregion

        public Menu()
        {
            // Built with no base vehicle; ToggleFleet supplies one before InitializeFleet. Small
            // matches index 0 of the size list, and the fleet's Unarmed start matches index 0 of
            // the weapon list.
            _mainFleet = new AirFleet(null, VehicleHash.Lazer, AirFleet.FleetSize.Small);
            _baseModel = Game.Player.Character.IsInVehicle() ? (VehicleHash)Game.Player.Character.CurrentVehicle.Model.Hash : VehicleHash.Lazer;

            _baseModelMenu = new UIMenu("Select Base Plane", string.Empty);
            _fleetModelMenu = new UIMenu("Select Fleet Plane", string.Empty);
            // The version text has its trailing zero parts trimmed.
            _mainMenu = new UIMenu($"Airfleet {Regex.Replace(Assembly.GetExecutingAssembly().GetName().Version.ToString(), @"(\.0)+$", string.Empty)}", string.Empty);

            _mainMenu.OnItemSelect += OnItemSelect;
            _mainMenu.OnListChange += OnListChanged;
            _mainMenu.OnCheckboxChange += OnCheckChanged;
            _baseModelMenu.OnItemSelect += OnItemSelect;
            _fleetModelMenu.OnItemSelect += OnItemSelect;

            // Item order fixes the indexes that the event handlers test: 0 base, 1 fleet, 2 size,
            // 3 weapon, 4 smoke. Inserting an item earlier shifts them.
            UIMenuItem item = new UIMenuItem("Select Base Plane");
            _mainMenu.AddItem(item);

            item = new UIMenuItem("Select Fleet Plane");
            _mainMenu.AddItem(item);

            item = new UIMenuListItem("Select Fleet Size", new List<dynamic> { AirFleet.FleetSize.Small, AirFleet.FleetSize.Medium, AirFleet.FleetSize.MediumLarge, AirFleet.FleetSize.Large }, 0);
            _mainMenu.AddItem(item);

            item = new UIMenuListItem("Select Fleet Weapon", new List<dynamic> { WeaponHash.Unarmed, WeaponHash.RPG, WeaponHash.Firework, WeaponHash.Hydraminigun, WeaponHash.Nightshark, WeaponHash.Seabreeze }, 0);
            _mainMenu.AddItem(item);

            // Starts unchecked, matching the fleet's default smoke value of false.
            item = new UIMenuCheckboxItem("Toggle Smoke Trail", false);
            _mainMenu.AddItem(item);

            item = new UIMenuItem("~g~Toggle Fleet");
            item.Activated += (x, y) => ToggleFleet();
            _mainMenu.AddItem(item);

            item = new UIMenuItem("~r~Remove Vehicles");
            item.Activated += (x, y) => Scripts.RemoveVehicles(Game.Player.Character.Position);
            _mainMenu.AddItem(item);

            // Bindings
            _mainMenu.BindMenuToItem(_baseModelMenu, _mainMenu.MenuItems[0]);
            _mainMenu.BindMenuToItem(_fleetModelMenu, _mainMenu.MenuItems[1]);

            // Pooling
            _menuPool = new MenuPool();
            _menuPool.ToList().AddRange(new[] { _mainMenu, _baseModelMenu, _fleetModelMenu });

            // Events
            Tick += OnTick;
            KeyDown += OnKeyPress;
        }

        private void OnTick(object sender, System.EventArgs e)
        {
            // The controller check runs before the fleet update and menu processing on each tick.
            CheckControllerState();

            _mainFleet.Update();
            _menuPool.ProcessMenus();
        }

        private void OnKeyPress(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Config.ActivationKey)
            {
                _mainMenu.Visible = !_mainMenu.Visible;
            }
        }

        private void CheckControllerState()
        {
            if (Game.IsControlJustPressed(6, Config.ControllerActivation))
            {
                _mainMenu.Visible = !_mainMenu.Visible;
            }
        }

        #region Events

        private void OnItemSelect(UIMenu sender, UIMenuItem selectedItem, int index)
        {
            if (sender == _mainMenu) // Main Menu Selections
            {
                if (index == 0) // Base Model
                {
                    // Repopulated on every selection of this item, so earlier entries and their
                    // tick badges are dropped.
                    _baseModelMenu.Clear();

                    foreach (VehicleHash model in Scripts.GetPlaneModels())
                    {
                        UIMenuItem item = new UIMenuItem(Enum.GetName(typeof(VehicleHash), model));
                        // The foreach variable is fresh on each iteration, so each item's handler
                        // keeps its own model.
                        item.Activated += (x, y) => { SetBaseModel(model); };
                        _baseModelMenu.AddItem(item);
                    }
                }
                else if (index == 1) // Fleet Model
                {
                    _fleetModelMenu.Clear();

                    foreach (VehicleHash model in Scripts.GetPlaneModels())
                    {
                        UIMenuItem item = new UIMenuItem(Enum.GetName(typeof(VehicleHash), model));
                        item.Activated += (x, y) => _mainFleet.SetFleetModel(model);
                        _fleetModelMenu.AddItem(item);
                    }
                }
            }
            else if (sender == _baseModelMenu || sender == _fleetModelMenu)
            {
                // Clears every badge before ticking the chosen item, so at most one entry per
                // submenu shows a tick.
                sender.MenuItems.ForEach(x => x.SetRightBadge(UIMenuItem.BadgeStyle.None));

                selectedItem.SetRightBadge(UIMenuItem.BadgeStyle.Tick); 
            }
        }

        private void OnListChanged(UIMenu sender, UIMenuListItem selectedItem, int index)
        {
            if (sender == _mainMenu)
            {
                if (selectedItem == sender.MenuItems[2])
                {
                    // The list value is dynamic and is converted to the setter's parameter type at
                    // runtime.
                    dynamic selectedValue = selectedItem.IndexToItem(index);
                    _mainFleet.SetFleetSize(selectedValue);
                }
                else if (selectedItem == sender.MenuItems[3])
                {
                    dynamic selectedValue = selectedItem.IndexToItem(index);
                    _mainFleet.SetFleetWeapon(selectedValue);
                }
            }
        }

        private void OnCheckChanged(UIMenu sender, UIMenuCheckboxItem item, bool Checked)
        {
            if (sender == _mainMenu)
            {
                if (item == sender.MenuItems[4])
                {
                    _mainFleet.SetFleetSmoke(Checked);
                }
            }
        }

        #endregion

        private void SetBaseModel(VehicleHash hash)
        {
            _baseModel = hash;
            UI.ShowSubtitle($"New Model: {Enum.GetName(typeof(VehicleHash), hash)}");
        }

        private void ToggleFleet()
        {
            if (!_mainFleet.Initialized)
            {
                Vehicle vehicle = null;
                Ped player = Game.Player.Character;

                // The current vehicle is used only if its model is a plane. Otherwise a new
                // vehicle is spawned 7 units in front of the player, using Lazer when _baseModel
                // is 0.
                if (player.IsInVehicle() &&
                    Function.Call<bool>(Hash.IS_THIS_MODEL_A_PLANE, player.CurrentVehicle.Model.Hash))
                    vehicle = player.CurrentVehicle;
                else if (_baseModel != 0)
                {
                    vehicle = Scripts.CreateVehicle(_baseModel, player.Position + (player.ForwardVector * 7));
                }
                else
                {
                    vehicle = Scripts.CreateVehicle(
                        VehicleHash.Lazer,
                        player.Position + (player.ForwardVector * 7));
                }


                //use 0 to set the rotation of the map
                Function.Call(Hash.SET_MINIMAP_ROTATION_ALIGNED, 0.0f);
                Function.Call(Hash.DISPLAY_AIRSTRIKE_ICON, 0.0f);

                _mainFleet.SetBaseVehicle(vehicle);
                // If InitializeFleet returns early, Initialized stays false, and the next toggle
                // tries to build again.
                _mainFleet.InitializeFleet();

                Scripts.NotifyWithIcon("~w~Fleet Initialized", "CHAR_ALL_PLAYERS_CONF");
            }
            else
            {
                // Airborne members leave formation instead of being deleted; DestroyFleet decides
                // which.
                _mainFleet.DestroyFleet();
                Scripts.NotifyWithIcon("~w~Fleet Disabled!", "CHAR_ALL_PLAYERS_CONF");
            }
        }
    }
}
