// Stand-in for the UI library that the mod builds on: the binding attributes (XuiBindComponent,
// XuiBindParent, XuiBindEvent, XuiXmlBinding, XuiXmlAttribute) and, in Quartz.Views, the binder
// that performs them on a built window and resolves {name} values of the layouts.
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class XuiBindComponentAttribute : Attribute
{
    public readonly string Id;
    public readonly bool Required;

    public XuiBindComponentAttribute(bool _required)
    {
        Required = _required;
    }

    public XuiBindComponentAttribute(string _id, bool _required)
    {
        Id = _id;
        Required = _required;
    }
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class XuiBindParentAttribute : Attribute
{
    public readonly bool Required;

    public XuiBindParentAttribute(bool _required)
    {
        Required = _required;
    }
}

[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
public class XuiBindEventAttribute : Attribute
{
    public readonly string EventName;
    public readonly string Id;

    public XuiBindEventAttribute(string _eventName, string _id)
    {
        EventName = _eventName;
        Id = _id;
    }
}

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
public class XuiXmlBindingAttribute : Attribute
{
    public readonly string Name;

    public XuiXmlBindingAttribute(string _name)
    {
        Name = _name;
    }
}

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class XuiXmlAttributeAttribute : Attribute
{
    public readonly string Name;
    public readonly bool Required;

    public XuiXmlAttributeAttribute(string _name, bool _required)
    {
        Name = _name;
        Required = _required;
    }
}
