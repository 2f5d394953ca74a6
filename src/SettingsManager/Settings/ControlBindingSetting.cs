/*
 * Wraps an InControl PlayerAction as a global setting and caches one binding source as its saved
 * state. The cache is refreshed when an action is assigned and on every change notification.
 * ResetToSavedState removes the action's current bindings of that type and puts the cached one
 * back.
 */
using GearsAPI.Settings;
using GearsAPI.Settings.Global;
using InControl;
using System.Xml.Linq;

namespace Gears.SettingsManager.Settings
{
    public class ControlBindingSetting : GlobalModSetting, IControlBindingSetting
    {
        private PlayerAction playerAction;
        /// <summary>
        /// Holds the binding taken at assignment or at the last change; ResetToSavedState restores
        /// it.
        /// </summary>
        private BindingSource bindingSource;

        public PlayerAction PlayerAction
        {
            get
            {
                return playerAction;
            }
            set
            {
                // Assigning null leaves the previous cached binding in place.
                if (playerAction != value)
                {
                    playerAction = value;
                    if (playerAction != null)
                    {
                        bindingSource = playerAction.GetBindingOfType(false);
                    }
                }
            }
        }

        internal BindingSource BindingSource { get => bindingSource; }

        protected internal ControlBindingSetting(string name, string displayName) : base(name, displayName)
        {
        }

        /// <summary>
        /// With no action assigned, SetToDefault and ClearBinding do nothing.
        /// </summary>
        public override void SetToDefault()
        {
            if (playerAction != null)
            {
                playerAction.ResetBindings();
            }
        }

        public void ClearBinding()
        {
            if (playerAction != null)
            {
                playerAction.UnbindBindingsOfType(false);
            }
        }

        protected override void OnSettingsChange(string newValue)
        {
            // The base call raises OnSettingChanged first, so handlers that read BindingSource
            // still see the binding cached before this change.
            base.OnSettingsChange(newValue);
            if (playerAction != null)
            {
                bindingSource = playerAction.GetBindingOfType(false);
            }
        }

        protected internal void ResetToSavedState()
        {
            if (playerAction != null)
            {
                playerAction.UnbindBindingsOfType(false);
                playerAction.AddBinding(bindingSource);
            }
        }

        protected internal override XElement SaveToXml(XElement element)
        {
            // Given a Category or Tab container, writes into a new Binding child. No attributes
            // are added beyond the base ones.
            if (element.Name == "Category" || element.Name == "Tab")
            {
                var parentElement = element;
                element = new XElement("Binding");
                parentElement.Add(element);
            }
            return base.SaveToXml(element);
        }
    }
}
