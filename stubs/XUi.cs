// Stand-in for the game's UI system and its renderer: XUi, the window manager, window groups,
// XUiController and the views XUiV_*. Windows are built from XUi layout files (see XUiLoader.cs);
// nothing is drawn: `show` prints each open window's visible views as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using UnityEngine;

public delegate void XUiEvent_OnPressEventHandler(XUiController _sender, int _mouseButton);
public delegate void XUiEvent_OnHoverEventHandler(XUiController _sender, bool _isOver);

public class XUi
{
    public static bool InGameMenuOpen;

    public readonly LocalPlayerUI playerUI;
    public readonly Dictionary<string, XUiWindowGroup> WindowGroups = new Dictionary<string, XUiWindowGroup>();

    public XUi()
    {
        playerUI = new LocalPlayerUI(this);
    }

    /// <summary>
    /// Runs one frame: each open window group's controllers update.
    /// </summary>
    public void UpdateFrame(float _dt)
    {
        foreach (XUiWindowGroup group in playerUI.windowManager.OpenGroups.ToList())
            group.Controller.Update(_dt);
        // The Escape release set by the cancel command lasts one frame here, as a key release does
        // in the game's input: only the first UpdateFrame after the command sees it.
        playerUI.playerInput.PermanentActions.Cancel.WasReleased = false;
    }

    public T GetChildByType<T>() where T : XUiController
    {
        foreach (XUiWindowGroup group in WindowGroups.Values)
        {
            T found = group.Controller as T ?? group.Controller.GetChildByType<T>();
            if (found != null)
                return found;
        }
        return null;
    }
}

public class LocalPlayerUI
{
    public readonly GUIWindowManager windowManager;
    public readonly PlayerActionsLocal playerInput = new PlayerActionsLocal();

    public LocalPlayerUI(XUi _xui)
    {
        windowManager = new GUIWindowManager(_xui);
    }
}

public class PlayerActionsLocal
{
    public class PlayerActionState
    {
        public bool WasReleased;
    }

    public class PermanentActionSet
    {
        public readonly PlayerActionState Cancel = new PlayerActionState();
    }

    public readonly PermanentActionSet PermanentActions = new PermanentActionSet();
}

public class GUIWindowManager
{
    private readonly XUi xui;
    public readonly List<XUiWindowGroup> OpenGroups = new List<XUiWindowGroup>();

    public GUIWindowManager(XUi _xui)
    {
        xui = _xui;
    }

    /// <summary>
    /// _bModal is ignored in this stub, so a modal group opens like any other; in the game a modal
    /// window group holds input away from the groups behind it.
    /// </summary>
    public void Open(string _windowGroupId, bool _bModal)
    {
        if (!xui.WindowGroups.TryGetValue(_windowGroupId, out XUiWindowGroup group))
        {
            Log.Warning($"Window group '{_windowGroupId}' not found");
            return;
        }
        Open(group, _bModal);
    }

    public void Open(XUiWindowGroup _group, bool _bModal)
    {
        if (OpenGroups.Contains(_group))
            return;
        OpenGroups.Add(_group);
        _group.Controller.OnOpen();
        _group.Controller.RefreshBindings();
    }

    public void Close(string _windowGroupId)
    {
        if (xui.WindowGroups.TryGetValue(_windowGroupId, out XUiWindowGroup group))
            Close(group, false);
    }

    public void Close(XUiWindowGroup _group, bool _ignoreCloseOnEscape)
    {
        if (!OpenGroups.Remove(_group))
            return;
        _group.Controller.OnClose();
    }
}

public class XUiWindowGroup
{
    public readonly string Id;
    public XUiController Controller;

    public XUiWindowGroup(string _id)
    {
        Id = _id;
    }
}

public class XUiController
{
    public XUiController parent;
    public XUi xui;
    public XUiWindowGroup windowGroup;
    protected XUiView viewComponent;
    public readonly List<XUiController> Children = new List<XUiController>();
    public bool IsDirty;

    public event XUiEvent_OnPressEventHandler OnPress;
    public event XUiEvent_OnHoverEventHandler OnHover;

    public XUiView ViewComponent
    {
        get => viewComponent;
        set => viewComponent = value;
    }

    public XUiWindowGroup WindowGroup => windowGroup;

    public virtual void Init()
    {
        foreach (XUiController child in Children)
            child.Init();
    }

    public virtual void Update(float _dt)
    {
        foreach (XUiController child in Children.ToList())
        {
            if (child.viewComponent == null || child.viewComponent.IsVisible)
                child.Update(_dt);
        }
    }

    public virtual void OnOpen()
    {
        foreach (XUiController child in Children)
            child.OnOpen();
    }

    public virtual void OnClose()
    {
        foreach (XUiController child in Children)
            child.OnClose();
    }

    /// <summary>
    /// Evaluates again the {binding} attributes of the views below this controller.
    /// </summary>
    public void RefreshBindings()
    {
        Quartz.Views.XuiBinder.RefreshBindings(this);
    }

    /// <summary>
    /// A press from the player: only an enabled, visible view takes it.
    /// </summary>
    public virtual void Pressed(int _mouseButton)
    {
        if (viewComponent != null && (!viewComponent.Enabled || !viewComponent.IsVisible))
            return;
        OnPress?.Invoke(this, _mouseButton);
    }

    public void Hovered(bool _isOver)
    {
        if (viewComponent != null && viewComponent.EventOnHover)
            OnHover?.Invoke(this, _isOver);
    }

    public XUiController GetChildById(string _id)
    {
        foreach (XUiController child in Children)
        {
            if (child.viewComponent != null && child.viewComponent.ID == _id)
                return child;
            XUiController found = child.GetChildById(_id);
            if (found != null)
                return found;
        }
        return null;
    }

    public T GetChildByType<T>() where T : XUiController
    {
        foreach (XUiController child in Children)
        {
            if (child is T typed)
                return typed;
            T found = child.GetChildByType<T>();
            if (found != null)
                return found;
        }
        return null;
    }

    public List<T> GetChildrenByType<T>() where T : XUiController
    {
        var result = new List<T>();
        foreach (XUiController child in Children)
        {
            if (child is T typed)
                result.Add(typed);
            result.AddRange(child.GetChildrenByType<T>());
        }
        return result;
    }

    public T GetParentByType<T>() where T : XUiController
    {
        for (XUiController p = parent; p != null; p = p.parent)
        {
            if (p is T typed)
                return typed;
        }
        return null;
    }

    public XUiV_Window GetParentWindow()
    {
        for (XUiController c = this; c != null; c = c.parent)
        {
            if (c.viewComponent is XUiV_Window window)
                return window;
        }
        return null;
    }
}

public class XUiView
{
    public string ID;
    public XUiController Controller;
    public XElement Element;
    public bool IsVisible = true;
    public bool Enabled = true;
    public string ToolTip;
    public bool EventOnPress;
    public bool EventOnHover;
    public readonly Transform UiTransform = new Transform();

    public bool HasAnyEvent => EventOnPress || EventOnHover || UIEventListener.Get(UiTransform.gameObject).onClick != null;

    /// <summary>
    /// Empty in this stub, so a call has no effect, while the game's view marks itself to be
    /// updated later.
    /// </summary>
    public void SetDirty()
    {
    }

    /// <summary>
    /// The view's line of the text dump: its kind, id and what a player reads of it.
    /// </summary>
    public virtual string Describe()
    {
        return Element.Name.LocalName + (string.IsNullOrEmpty(ID) ? "" : " #" + ID) + (Enabled ? "" : " (disabled)") + (string.IsNullOrEmpty(ToolTip) ? "" : $" tooltip='{ToolTip}'");
    }
}

public class XUiV_Window : XUiView
{
}

public class XUiV_Rect : XUiView
{
}

public class XUiV_Label : XUiView
{
    public string Text = "";

    public override string Describe() => base.Describe() + $" '{Text}'";
}

public class XUiV_Sprite : XUiView
{
}

public class XUiV_Button : XUiView
{
    public bool Selected;

    public override string Describe() => base.Describe() + (Selected ? " [selected]" : "");
}

public class XUiV_TextureBased : XUiView
{
    public Texture texture;
    public readonly UITexture uiTexture = new UITexture();

    public Texture Texture => texture;
}

public class XUiV_Texture : XUiV_TextureBased
{
    public string[] textureUris = new string[0];

    public string[] TextureUris
    {
        get => textureUris;
        set => textureUris = value ?? new string[0];
    }

    /// <summary>
    /// Loads the image file at the path, when there is one, as the view's texture.
    /// </summary>
    public string Path
    {
        set
        {
            TextureUris = new[] { value };
            // Only the file's existence is checked; no image data is read. The texture just
            // carries the path as its name, whereas the game's texture view loads the image
            // itself.
            if (System.IO.File.Exists(value))
            {
                texture = new Texture { name = value };
                uiTexture.mainTexture = texture;
            }
        }
    }

    public override string Describe() => base.Describe() + (texture != null ? $" texture='{texture.name}' wrap={texture.wrapMode}" : " (no texture)");
}

public class XUiV_Grid : XUiView
{
    public int Rows;
}

public class UITable
{
    public Action onReposition;
}

public class XUiV_Table : XUiView
{
    public readonly UITable table = new UITable();

    public void Reposition()
    {
        table.onReposition?.Invoke();
    }
}

public class XUiV_ScrollView : XUiView
{
    public int Position;

    public void ResetPosition()
    {
        Position = 0;
    }

    /// <summary>
    /// _frames is ignored in this stub: the position resets at once instead of after that many
    /// frames, as the game's delayed reset does.
    /// </summary>
    public void ResetPositionDelayed(int _frames)
    {
        Position = 0;
    }
}

public static class XUiUtils
{
    public enum EmptyBindingStyle
    {
        LocalizedNone,
    }

    public enum DisplayStyle
    {
        Plain,
    }

    /// <summary>
    /// Hotkeys go to the window group opened last.
    /// </summary>
    public static bool HotkeysAllowedFor(XUiView _view, bool _ignoreModal)
    {
        var open = _view.Controller.xui.playerUI.windowManager.OpenGroups;
        return open.Count > 0 && open[open.Count - 1] == _view.Controller.windowGroup;
    }
}

public static class XUiRenderer
{
    /// <summary>
    /// Each open window group, then each visible view below it, indented by depth.
    /// </summary>
    public static string Dump(XUi _xui)
    {
        var text = new StringBuilder();
        foreach (XUiWindowGroup group in _xui.playerUI.windowManager.OpenGroups)
        {
            text.AppendLine($"[window group {group.Id}]");
            Dump(group.Controller, 1, text);
        }
        return text.ToString();
    }

    private static void Dump(XUiController _controller, int _depth, StringBuilder _text)
    {
        XUiView view = _controller.ViewComponent;
        if (view != null)
        {
            if (!view.IsVisible)
                return;
            string line = _controller is IDescribed described ? view.Describe() + " " + described.Describe() : view.Describe();
            _text.AppendLine(new string(' ', _depth * 2) + line);
        }
        foreach (XUiController child in _controller.Children)
            Dump(child, _depth + 1, _text);
    }
}

/// <summary>
/// A control that adds its own state to its view's line of the text dump.
/// </summary>
public interface IDescribed
{
    string Describe();
}
