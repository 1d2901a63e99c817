// Replacement of the NativeUI menu library: only the members that the script calls, written from those calls.
// Menus read the game's frontend controls and are printed on standard output instead of drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GTA;

namespace NativeUI
{
    public delegate void ItemSelectEvent(UIMenu sender, UIMenuItem selectedItem, int index);
    public delegate void OnListChangeEvent(UIMenu sender, UIMenuListItem listItem, int newIndex);
    public delegate void OnCheckboxChangeEvent(UIMenu sender, UIMenuCheckboxItem checkboxItem, bool Checked);
    public delegate void ItemActivatedEvent(UIMenu sender, UIMenuItem selectedItem);

    public class MenuPool
    {
        private readonly List<UIMenu> _menus = new List<UIMenu>();
        private string _shown = string.Empty;

        /// <summary>The pool's own list: menus added to it are processed.</summary>
        public List<UIMenu> ToList() => _menus;

        /// <summary>
        /// Each menu that is visible when called takes the controls of this tick, so a menu that opens
        /// now takes them from the next tick on; then what is visible is printed when it has changed.
        /// </summary>
        public void ProcessMenus()
        {
            foreach (UIMenu menu in _menus.Where(x => x.Visible).ToList())
                menu.ProcessControls();

            string shown = string.Concat(_menus.Where(x => x.Visible).Select(x => x.Draw()));
            if (shown != _shown && shown.Length > 0)
                Console.Write(shown);
            _shown = shown;
        }
    }

    public class UIMenu
    {
        private readonly string _title;
        private readonly string _subtitle;
        private readonly Dictionary<UIMenuItem, UIMenu> _children = new Dictionary<UIMenuItem, UIMenu>();
        private UIMenu _parent;
        private int _index;

        public UIMenu(string title, string subtitle)
        {
            _title = title;
            _subtitle = subtitle;
        }

        public event ItemSelectEvent OnItemSelect;
        public event OnListChangeEvent OnListChange;
        public event OnCheckboxChangeEvent OnCheckboxChange;

        public bool Visible { get; set; }
        public List<UIMenuItem> MenuItems { get; } = new List<UIMenuItem>();

        public void AddItem(UIMenuItem item) => MenuItems.Add(item);

        public void Clear()
        {
            MenuItems.Clear();
            _index = 0;
        }

        public void BindMenuToItem(UIMenu menuToBind, UIMenuItem itemToBindTo)
        {
            _children[itemToBindTo] = menuToBind;
            menuToBind._parent = this;
        }

        internal void ProcessControls()
        {
            if (Pressed(Control.FrontendCancel))
            {
                Visible = false;
                if (_parent != null)
                    _parent.Visible = true;
                return;
            }
            int count = MenuItems.Count;
            if (count == 0)
                return;

            UIMenuItem item = MenuItems[_index];
            // Moving, changing and selecting play no sound here, unlike NativeUI, which plays
            // frontend sounds for them.
            if (Pressed(Control.FrontendUp))
                _index = (_index + count - 1) % count;
            else if (Pressed(Control.FrontendDown))
                _index = (_index + 1) % count;
            else if (item is UIMenuListItem list && (Pressed(Control.FrontendLeft) || Pressed(Control.FrontendRight)))
            {
                list.Index = (list.Index + (Pressed(Control.FrontendLeft) ? list.Items.Count - 1 : 1)) % list.Items.Count;
                OnListChange?.Invoke(this, list, list.Index);
            }
            else if (Pressed(Control.FrontendAccept))
            {
                if (item is UIMenuCheckboxItem checkbox)
                {
                    checkbox.Checked = !checkbox.Checked;
                    OnCheckboxChange?.Invoke(this, checkbox, checkbox.Checked);
                    return;
                }
                OnItemSelect?.Invoke(this, item, _index);
                item.Activate(this);
                if (_children.TryGetValue(item, out UIMenu child))
                {
                    Visible = false;
                    child.Visible = true;
                }
            }
        }

        internal string Draw()
        {
            var text = new StringBuilder($"== {_title}{(_subtitle.Length > 0 ? " - " + _subtitle : string.Empty)} ==\n");
            for (int i = 0; i < MenuItems.Count; i++)
                text.Append(i == _index ? "> " : "  ").Append(MenuItems[i].Text).Append(MenuItems[i].Describe()).Append('\n');
            return text.ToString();
        }

        private static bool Pressed(Control control) => Game.IsControlJustPressed(0, control);
    }

    public class UIMenuItem
    {
        private BadgeStyle _rightBadge;

        public UIMenuItem(string text)
        {
            Text = text;
        }

        public enum BadgeStyle
        {
            None,
            Tick
        }

        public event ItemActivatedEvent Activated;

        public string Text { get; }

        public void SetRightBadge(BadgeStyle badge) => _rightBadge = badge;

        internal void Activate(UIMenu sender) => Activated?.Invoke(sender, this);

        internal virtual string Describe() => _rightBadge == BadgeStyle.None ? string.Empty : $" [{_rightBadge}]";
    }

    public class UIMenuListItem : UIMenuItem
    {
        public UIMenuListItem(string text, List<dynamic> items, int index) : base(text)
        {
            Items = items;
            Index = index;
        }

        internal List<dynamic> Items { get; }
        internal int Index { get; set; }

        public dynamic IndexToItem(int index) => Items[index];

        internal override string Describe() => $" < {(object)Items[Index]} >";
    }

    public class UIMenuCheckboxItem : UIMenuItem
    {
        public UIMenuCheckboxItem(string text, bool check) : base(text)
        {
            Checked = check;
        }

        internal bool Checked { get; set; }

        internal override string Describe() => Checked ? " [x]" : " [ ]";
    }
}
