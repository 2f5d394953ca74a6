// Stand-in for the game's input library (InControl's PlayerAction and BindingSource) and its
// Platform.PlayerInputManager: keyboard and controller bindings of one action.
using System;
using System.Collections.Generic;
using System.Linq;

namespace InControl
{
    public class BindingSource
    {
        public readonly string Name;
        public readonly bool IsController;

        public BindingSource(string _name, bool _isController = false)
        {
            Name = _name;
            IsController = _isController;
        }
    }

    public class PlayerAction
    {
        public readonly string Name;
        private readonly List<BindingSource> defaultBindings = new List<BindingSource>();
        private readonly List<BindingSource> bindings = new List<BindingSource>();

        /// <summary>
        /// Raised when a binding is added, as when the player binds a new key.
        /// </summary>
        public event Action OnBindingsChanged;

        public PlayerAction(string _name)
        {
            Name = _name;
        }

        public void AddDefaultBinding(BindingSource _binding)
        {
            defaultBindings.Add(_binding);
            bindings.Add(_binding);
        }

        public BindingSource GetBindingOfType(bool _controller)
        {
            return bindings.FirstOrDefault(b => b.IsController == _controller);
        }

        public void AddBinding(BindingSource _binding)
        {
            if (_binding == null)
                return;
            bindings.Add(_binding);
            OnBindingsChanged?.Invoke();
        }

        public void UnbindBindingsOfType(bool _controller)
        {
            bindings.RemoveAll(b => b.IsController == _controller);
        }

        public void ResetBindings()
        {
            bindings.Clear();
            bindings.AddRange(defaultBindings);
        }

        /// <summary>
        /// The names of the bindings of one type, or the localized "none" when there is none.
        /// </summary>
        public string GetBindingString(bool _controller, Platform.PlayerInputManager.InputStyle _style, XUiUtils.EmptyBindingStyle _emptyStyle, XUiUtils.DisplayStyle _displayStyle, bool _customDisplayStyle)
        {
            var names = bindings.Where(b => b.IsController == _controller).Select(b => b.Name).ToList();
            if (names.Count == 0)
                return Localization.Get("none");
            return string.Join(", ", names);
        }
    }
}

namespace Platform
{
    public static class PlayerInputManager
    {
        public enum InputStyle
        {
            Undefined,
        }
    }
}
