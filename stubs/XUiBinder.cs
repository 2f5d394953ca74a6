// Stand-in for the UI library that the mod builds on (namespace Quartz.Views): performs the
// binding attributes on the controllers of a built window, and resolves the {name} values of the
// layouts from the XuiXmlBinding members of the nearest controller that has one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Quartz.Views
{
    public static class XuiBinder
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Binds each controller of the tree: components by id, by type or as arrays, parents,
        /// events and layout attributes.
        /// </summary>
        public static void Bind(XUiController _controller)
        {
            foreach (FieldInfo field in AllFields(_controller.GetType()))
            {
                var component = field.GetCustomAttribute<XuiBindComponentAttribute>();
                if (component != null)
                {
                    object value = FindComponent(_controller, field.FieldType, component.Id);
                    if (value == null && component.Required)
                        Log.Error($"XUi: {_controller.GetType().Name}.{field.Name}: no component '{component.Id ?? field.FieldType.Name}' found");
                    field.SetValue(_controller, value);
                }
                if (field.GetCustomAttribute<XuiBindParentAttribute>() is XuiBindParentAttribute bindParent)
                {
                    XUiController found = null;
                    for (XUiController p = _controller.parent; p != null && found == null; p = p.parent)
                        found = field.FieldType.IsInstanceOfType(p) ? p : null;
                    if (found == null && bindParent.Required)
                        Log.Error($"XUi: {_controller.GetType().Name}.{field.Name}: no parent of type {field.FieldType.Name}");
                    field.SetValue(_controller, found);
                }
            }
            foreach (MethodInfo method in AllMethods(_controller.GetType()))
            {
                foreach (var bindEvent in method.GetCustomAttributes<XuiBindEventAttribute>())
                {
                    XUiController source = _controller.GetChildById(bindEvent.Id);
                    EventInfo eventInfo = source?.GetType().GetEvent(bindEvent.EventName);
                    if (eventInfo == null)
                    {
                        Log.Error($"XUi: {_controller.GetType().Name}.{method.Name}: no event {bindEvent.EventName} on '{bindEvent.Id}'");
                        continue;
                    }
                    eventInfo.AddEventHandler(source, Delegate.CreateDelegate(eventInfo.EventHandlerType, _controller, method));
                }
            }
            XElement element = _controller.ViewComponent?.Element;
            foreach (PropertyInfo property in _controller.GetType().GetProperties(Members))
            {
                var attribute = property.GetCustomAttribute<XuiXmlAttributeAttribute>();
                string text = attribute == null ? null : element?.Attribute(attribute.Name)?.Value;
                if (text != null)
                    property.SetValue(_controller, Convert.ChangeType(Resolve(_controller, text), property.PropertyType, CultureInfo.InvariantCulture));
            }
            foreach (XUiController child in _controller.Children)
                Bind(child);
        }

        private static object FindComponent(XUiController _controller, Type _type, string _id)
        {
            if (_type.IsArray)
            {
                Type elementType = _type.GetElementType();
                var all = Descendants(_controller).Where(elementType.IsInstanceOfType).ToList();
                Array array = Array.CreateInstance(elementType, all.Count);
                for (int i = 0; i < all.Count; i++)
                    array.SetValue(all[i], i);
                return array;
            }
            foreach (XUiController c in Descendants(_controller))
            {
                if (_id != null && c.ViewComponent?.ID != _id)
                    continue;
                if (_type.IsInstanceOfType(c))
                    return c;
                if (_type.IsInstanceOfType(c.ViewComponent))
                    return c.ViewComponent;
            }
            return null;
        }

        private static IEnumerable<XUiController> Descendants(XUiController _controller)
        {
            foreach (XUiController child in _controller.Children)
            {
                yield return child;
                foreach (XUiController below in Descendants(child))
                    yield return below;
            }
        }

        private static IEnumerable<FieldInfo> AllFields(Type _type)
        {
            for (Type t = _type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(Members | BindingFlags.DeclaredOnly))
                    yield return field;
            }
        }

        private static IEnumerable<MethodInfo> AllMethods(Type _type)
        {
            for (Type t = _type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(Members | BindingFlags.DeclaredOnly))
                    yield return method;
            }
        }

        /// <summary>
        /// Replaces each {name} of the text by the binding's value, from the nearest controller
        /// up the tree that has it; a list row's entry answers with its public method of that name.
        /// </summary>
        public static string Resolve(XUiController _controller, string _text)
        {
            if (_text == null || !_text.Contains("{"))
                return _text;
            var result = new System.Text.StringBuilder();
            int i = 0;
            while (i < _text.Length)
            {
                int open = _text.IndexOf('{', i);
                int close = open < 0 ? -1 : _text.IndexOf('}', open);
                if (close < 0)
                {
                    result.Append(_text, i, _text.Length - i);
                    break;
                }
                result.Append(_text, i, open - i);
                result.Append(BindingValue(_controller, _text.Substring(open + 1, close - open - 1)));
                i = close + 1;
            }
            return result.ToString();
        }

        private static string BindingValue(XUiController _controller, string _name)
        {
            bool negate = _name.StartsWith("!");
            string name = negate ? _name.Substring(1) : _name;
            for (XUiController c = _controller; c != null; c = c.parent)
            {
                if (c is XUiC_ListEntry row && row.Entry != null)
                {
                    MethodInfo entryMethod = row.Entry.GetType().GetMethod(name, Type.EmptyTypes);
                    if (entryMethod != null)
                        return Format(entryMethod.Invoke(row.Entry, null), negate);
                }
                foreach (MemberInfo member in c.GetType().GetMembers(Members))
                {
                    if (member.GetCustomAttribute<XuiXmlBindingAttribute>()?.Name != name)
                        continue;
                    object value = member is MethodInfo method ? method.Invoke(c, null) : ((PropertyInfo)member).GetValue(c);
                    return Format(value, negate);
                }
            }
            Log.Warning($"XUi: binding '{name}' not found from {_controller.GetType().Name}");
            return "";
        }

        private static string Format(object _value, bool _negate)
        {
            if (_value is bool b)
                return (_negate ? !b : b).ToString().ToLowerInvariant();
            return Convert.ToString(_value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Sets again the bound text, visibility and enabled state of every view below the
        /// controller, stopping at rows that another list entry binds.
        /// </summary>
        public static void RefreshBindings(XUiController _controller)
        {
            if (_controller is XUiC_ListEntry row && row.Entry == null)
                return;
            XUiView view = _controller.ViewComponent;
            XElement element = view?.Element;
            if (element != null)
            {
                string visible = element.Attribute("visible")?.Value;
                if (visible != null && visible.Contains("{"))
                    view.IsVisible = Resolve(_controller, visible) == "true";
                string enabled = element.Attribute("enabled")?.Value;
                if (enabled != null && enabled.Contains("{"))
                    view.Enabled = Resolve(_controller, enabled) == "true";
                string text = element.Attribute("text")?.Value;
                if (view is XUiV_Label label && text != null && text.Contains("{"))
                    label.Text = Resolve(_controller, text);
                string tooltip = element.Attribute("tooltip")?.Value;
                if (tooltip != null && tooltip.Contains("{"))
                    view.ToolTip = Resolve(_controller, tooltip);
            }
            foreach (XUiController child in _controller.Children)
                RefreshBindings(child);
        }
    }
}
