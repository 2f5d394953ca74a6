/*
 * Two-button switch holding a Left or Right selection. Pressing a button sets CurrentlySelected,
 * which raises OnToggleSelectionChanged with that button's text and marks the control dirty;
 * Update then moves the highlight. While disabled, presses are ignored and the highlight is not
 * refreshed.
 */
namespace Gears.UI
{
    public class XUiC_ToggleButton : XUiController
    {
        public enum SelectedToggle
        {
            /// <summary>
            /// Right is the first member and therefore the default, so a new toggle starts on
            /// Right.
            /// </summary>
            Right,
            Left
        }

        private const string TAG = "XUiC_ToggleButton";

        [XuiBindComponent("btnLeft", true)]
        private XUiC_ButtonSelectableAdvance btnLeft;

        [XuiBindComponent("btnRight", true)]
        private XUiC_ButtonSelectableAdvance btnRight;

        private SelectedToggle currentSelection;

        public SelectedToggle CurrentlySelected
        {
            get => currentSelection;
            set
            {
                if (value != currentSelection)
                {
                    currentSelection = value;

                    // Fires only on an actual change, and also when the selection is set from
                    // code. The argument is the label text of the now-selected button, not the
                    // enum.
                    OnToggleSelectionChanged?.Invoke(this, currentSelection == SelectedToggle.Left ? btnLeft.Text : btnRight.Text);

                    IsDirty = true;
                }
            }
        }

        private bool isEnabled = true;

        [XuiXmlAttribute("button_enabled", false)]
        public bool Enabled
        {
            get => isEnabled;
            set
            {
                if (value != isEnabled)
                {
                    isEnabled = value;

                    if (btnLeft != null)
                    {
                        btnLeft.Enabled = value;
                        btnRight.Enabled = value;
                    }

                    // Marking dirty on re-enable lets Update restore the highlight skipped while
                    // disabled.
                    IsDirty = true;
                }
            }
        }

        public event OnToggleSelectionChangedEvent OnToggleSelectionChanged;

        #region XUiC
        public override void Init()
        {
            base.Init();

            // Applies the initial highlight, which is Right unless a selection was set earlier.
            UpdateSelectedButton();
        }

        public override void Update(float _dt)
        {
            base.Update(_dt);

            if (IsDirty)
            {
                // While disabled, the dirty flag is still cleared but the highlight is left
                // unchanged.
                if (isEnabled)
                    UpdateSelectedButton();

                IsDirty = false;
            }
        }
        #endregion

        /// <summary>
        /// Takes the right label first, matching the order used by UpdateSwitchToggle.
        /// </summary>
        public void SetButtonLabels(string right, string left)
        {
            btnRight.Text = right;
            btnLeft.Text = left;
        }

        private void UpdateSelectedButton()
        {
            if (currentSelection == SelectedToggle.Left)
            {
                btnLeft.IsSelected = true;
                btnRight.IsSelected = false;
            }
            else
            {
                btnLeft.IsSelected = false;
                btnRight.IsSelected = true;
            }
        }

        #region Events
        [XuiBindEvent("OnPress", "btnLeft")]
        [XuiBindEvent("OnPress", "btnRight")]
        private void ButtonOnPress(XUiController _sender, int _mouseButton)
        {
            if (isEnabled)
            {
                // The pressed button is identified by comparing the sender with each button's
                // controller.
                if (_sender == btnLeft.Controller)
                    CurrentlySelected = SelectedToggle.Left;

                if (_sender == btnRight.Controller)
                    CurrentlySelected = SelectedToggle.Right;
            }
        }
        #endregion
    }
}
