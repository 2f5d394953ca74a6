/*
 * Wraps a selectable button and its bound label so callers can read and write its enabled state,
 * text and tooltip through properties, with text and tooltip going straight to the label.
 */
namespace Gears.UI
{
    public class XUiC_ButtonSelectableAdvance : XUiC_ButtonSelectable
    {
        [XuiBindComponent(true)]
        private XUiV_Label label;

        /// <summary>
        /// Writes go to the view component, while reads return BindingEnabled.
        /// </summary>
        public bool Enabled
        {
            set
            {
                this.viewComponent.Enabled = value;
            }
            get
            {
                return BindingEnabled;
            }
        }

        public string Text
        {
            get
            {
                return label.Text;
            }

            set
            {
                label.Text = value;
            }
        }

        public string Tooltip
        {
            get
            {
                return label.ToolTip;
            }
            set
            {
                label.ToolTip = value;
            }
        }
    }
}
