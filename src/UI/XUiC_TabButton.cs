/*
 * Tab button that hides its bottom separator while selected. It marks itself dirty whenever the
 * parent tab selector reports a tab change, so the separator follows the current selection.
 */
namespace Gears.UI
{
    public class XUiC_TabButton : XUiC_TabSelectorButton
    {
        private XUiV_Sprite buttonSpacer;
        private XUiV_Sprite bottomSeparator;

        public override void Init()
        {
            base.Init();
            XUiC_TabSelector tabSelector = GetParentByType<XUiC_TabSelector>();
            if (tabSelector != null)
                tabSelector.OnTabChanged += TabSelector_OnTabChanged;

            // Null-conditional lookups leave the fields null when a child is missing, and Update
            // checks for that.
            buttonSpacer = GetChildById("tabButtonSpacer")?.ViewComponent as XUiV_Sprite;
            bottomSeparator = GetChildById("separatorBottom")?.ViewComponent as XUiV_Sprite;
        }

        private void TabSelector_OnTabChanged(int _tabIndex, XUiC_TabSelectorTab _tab)
        {
            IsDirty = true;
        }

        public override void Update(float _dt)
        {
            base.Update(_dt);

            if (IsDirty)
            {
                // The separator is visible only on unselected tabs.
                if (bottomSeparator != null)
                    bottomSeparator.IsVisible = !simpleButton.Button.Selected;
            }
        }
    }
}
