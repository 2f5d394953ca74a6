// Stand-in for the game's UI system: builds the window groups from the XUi layout file
// (Data/Config/XUi/windows.xml, patched by the mods' Config/XUi/windows.xml like any game file).
// Each <window> is a window group; each element a view of its kind with the controller it names
// (or a plain XUiController); `repeat` repeats an element's children, `text_key` localizes a text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

public static class XUiLoader
{
    private static readonly Dictionary<string, Type> viewTypes = new Dictionary<string, Type>
    {
        ["window"] = typeof(XUiV_Window),
        ["label"] = typeof(XUiV_Label),
        ["sprite"] = typeof(XUiV_Sprite),
        ["button"] = typeof(XUiV_Button),
        ["texture"] = typeof(XUiV_Texture),
        ["grid"] = typeof(XUiV_Grid),
        ["table"] = typeof(XUiV_Table),
        ["scrollview"] = typeof(XUiV_ScrollView),
    };

    /// <summary>
    /// Elements a player acts on: they take presses (and hovers, where a controller asks).
    /// </summary>
    private static readonly HashSet<string> pressable = new HashSet<string> { "button", "combobox", "textinput" };

    public static XUi Load(XmlFile _layout)
    {
        var xui = new XUi();
        foreach (XElement window in _layout.XmlDoc.Root.Elements("window"))
        {
            var group = new XUiWindowGroup(window.GetAttribute("name"));
            group.Controller = Build(xui, group, null, window);
            xui.WindowGroups[group.Id] = group;
        }
        foreach (XUiWindowGroup group in xui.WindowGroups.Values)
        {
            Quartz.Views.XuiBinder.Bind(group.Controller);
            group.Controller.Init();
        }
        return xui;
    }

    private static XUiController Build(XUi _xui, XUiWindowGroup _group, XUiController _parent, XElement _element)
    {
        string controllerName = _element.GetAttribute("controller");
        var controller = controllerName.Length == 0 ? new XUiController() : (XUiController)Activator.CreateInstance(ControllerType(controllerName));
        controller.xui = _xui;
        controller.windowGroup = _group;
        controller.parent = _parent;
        var view = (XUiView)Activator.CreateInstance(viewTypes.TryGetValue(_element.Name.LocalName, out Type viewType) ? viewType : typeof(XUiV_Rect));
        view.ID = _element.GetAttribute("name");
        view.Element = _element;
        view.Controller = controller;
        view.EventOnPress = pressable.Contains(_element.Name.LocalName);
        view.IsVisible = _element.GetAttribute("visible") != "false";
        view.Enabled = _element.GetAttribute("enabled") != "false";
        view.ToolTip = _element.Attribute("tooltip_key") != null ? Localization.Get(_element.GetAttribute("tooltip_key")) : _element.Attribute("tooltip")?.Value;
        if (view is XUiV_Label label)
            label.Text = _element.Attribute("text_key") != null ? Localization.Get(_element.GetAttribute("text_key")) : _element.GetAttribute("text");
        controller.ViewComponent = view;

        string repeat = _element.Attribute("repeat")?.Value;
        int count = repeat == null ? 1 : int.Parse(Quartz.Views.XuiBinder.Resolve(controller, repeat));
        for (int i = 0; i < count; i++)
        {
            foreach (XElement child in _element.Elements())
                controller.Children.Add(Build(_xui, _group, controller, child));
        }
        return controller;
    }

    /// <summary>
    /// A controller by its full name in any loaded assembly; the game's generic list combo box by
    /// its plain name.
    /// </summary>
    private static Type ControllerType(string _name)
    {
        if (_name == "XUiC_ComboBoxList")
            return typeof(XUiC_ComboBoxList<string>);
        Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(_name)).FirstOrDefault(t => t != null);
        if (type == null)
            throw new ArgumentException($"XUi: controller '{_name}' not found");
        return type;
    }
}
