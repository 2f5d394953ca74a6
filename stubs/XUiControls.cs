// Stand-in for the game's UI controls: buttons, combo boxes, text input, colour picker, list and
// list entry, tab selector, main menu, in-game menu, message box and new-binding dialog. Each keeps
// its state and raises its events when the player acts on it through the commands of Program.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using InControl;
using UnityEngine;

public class XUiC_Button : XUiController
{
}

public class XUiC_SimpleButton : XUiController
{
    public event XUiEvent_OnPressEventHandler OnPressed;

    public XUiV_Button Button => viewComponent as XUiV_Button;

    public override void Pressed(int _mouseButton)
    {
        if (!viewComponent.Enabled || !viewComponent.IsVisible)
            return;
        base.Pressed(_mouseButton);
        OnPressed?.Invoke(this, _mouseButton);
    }
}

public class XUiC_ButtonSelectable : XUiController
{
    public bool IsSelected
    {
        get => viewComponent is XUiV_Button button && button.Selected;
        set
        {
            if (viewComponent is XUiV_Button button)
                button.Selected = value;
        }
    }

    public bool BindingEnabled => viewComponent.Enabled;

    /// <summary>
    /// The controller that raises the button's press: the button itself.
    /// </summary>
    public XUiController Controller => this;
}

public delegate void XUiEvent_OnValueChanged<T>(XUiController _sender, T _oldValue, T _newValue);

/// <summary>
/// A combo box picks its value with the left and right arrows, or is set directly by the player.
/// </summary>
public abstract class XUiC_ComboBox<T> : XUiController, IDescribed
{
    public T Value;
    public bool Enabled = true;

    public event XUiEvent_OnValueChanged<T> OnValueChanged;

    public abstract bool TryParse(string _text, out T _value);

    public void ChangeValueByPlayer(T _newValue)
    {
        if (!Enabled)
            return;
        T oldValue = Value;
        Value = _newValue;
        OnValueChanged?.Invoke(this, oldValue, _newValue);
    }

    public virtual string Describe() => $"value='{Format(Value)}'" + (Enabled ? "" : " (locked)");

    protected virtual string Format(T _value) => Convert.ToString(_value, CultureInfo.CurrentCulture);
}

public class XUiC_ComboBoxList<T> : XUiC_ComboBox<T>
{
    public readonly List<T> Elements = new List<T>();

    public override bool TryParse(string _text, out T _value)
    {
        _value = Elements.FirstOrDefault(e => Convert.ToString(e) == _text);
        return Elements.Any(e => Convert.ToString(e) == _text);
    }

    public override string Describe() => base.Describe() + $" of [{string.Join("|", Elements)}]";
}

public class XUiC_ComboBoxInt : XUiC_ComboBox<long>
{
    public long Min;
    public long Max;
    public long incrementSize = 1;
    public string FormatString;

    public override bool TryParse(string _text, out long _value)
    {
        return long.TryParse(_text, out _value) && _value >= Min && _value <= Max;
    }

    protected override string Format(long _value) => string.IsNullOrEmpty(FormatString) ? _value.ToString() : _value.ToString(FormatString, CultureInfo.InvariantCulture);

    public override string Describe() => base.Describe() + $" range {Min}..{Max} step {incrementSize}";
}

public class XUiC_ComboBoxFloat : XUiC_ComboBox<double>
{
    public double Min;
    public double Max;
    public double incrementSize = 1;
    public string FormatString;

    public override bool TryParse(string _text, out double _value)
    {
        return double.TryParse(_text, NumberStyles.Float, CultureInfo.CurrentCulture, out _value) && _value >= Min - 1e-9 && _value <= Max + 1e-9;
    }

    protected override string Format(double _value) => string.IsNullOrEmpty(FormatString) ? _value.ToString(CultureInfo.CurrentCulture) : _value.ToString(FormatString, CultureInfo.InvariantCulture);

    public override string Describe() => base.Describe() + $" range {Format(Min)}..{Format(Max)} step {incrementSize.ToString("G6", CultureInfo.InvariantCulture)}";
}

public delegate void XUiEvent_InputOnChangedEventHandler(XUiController _sender, string _text, bool _changeFromCode);

public class XUiC_TextInput : XUiController, IDescribed
{
    private string text = "";
    public readonly UIInput UIInput = new UIInput();

    public event XUiEvent_InputOnChangedEventHandler OnChangeHandler;

    public string Text
    {
        get => text;
        set
        {
            text = value ?? "";
            OnChangeHandler?.Invoke(this, text, true);
        }
    }

    /// <summary>
    /// The player replaces the text: each character passes the input's validation.
    /// </summary>
    public void TypeByPlayer(string _text)
    {
        text = UIInput.Validate(_text);
        OnChangeHandler?.Invoke(this, text, false);
    }

    public string Describe() => $"text='{text}'";
}

public delegate void XUiEvent_SelectedColorChanged(Color _color);

public class XUiC_ColorPicker : XUiController, IDescribed
{
    public XUiV_Texture svPicker;
    private Color selectedColor = Color.clear;

    public event XUiEvent_SelectedColorChanged OnSelectedColorChanged;

    public Color SelectedColor
    {
        get => selectedColor;
        set
        {
            selectedColor = value;
            setupSaturationVibranceTexture();
        }
    }

    public override void Init()
    {
        base.Init();
        svPicker = GetChildById("svPicker")?.ViewComponent as XUiV_Texture;
    }

    /// <summary>
    /// Makes the saturation/vibrance square's texture anew: the same one each time, whatever the
    /// colour.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void setupSaturationVibranceTexture()
    {
        if (svPicker == null)
            return;
        svPicker.texture = new Texture { name = "saturationVibrance" };
        svPicker.uiTexture.mainTexture = svPicker.texture;
    }

    public void PickByPlayer(Color _color)
    {
        SelectedColor = _color;
        OnSelectedColorChanged?.Invoke(_color);
    }

    public string Describe() => $"color={((Color32)selectedColor).r},{((Color32)selectedColor).g},{((Color32)selectedColor).b}";
}

public abstract class XUiListEntry<T> : IComparable<T> where T : XUiListEntry<T>
{
    public abstract int CompareTo(T _otherEntry);

    public abstract bool MatchesSearch(string _search);
}

/// <summary>
/// A row of a list: the list hands it an entry, whose public methods answer the row's bindings.
/// </summary>
public class XUiC_ListEntry : XUiController
{
    public object Entry;
}

public delegate void XUiEvent_ListSelectionChangedEventHandler<T>(XUiC_List<T> _sender, T _previousEntry, T _newEntry) where T : XUiListEntry<T>;

/// <summary>
/// Shows the entries that match the search in its rows; pressing a row selects its entry.
/// </summary>
public class XUiC_List<T> : XUiController where T : XUiListEntry<T>
{
    protected readonly List<T> allEntries = new List<T>();
    protected readonly List<T> filteredEntries = new List<T>();
    private readonly List<XUiC_ListEntry> rows = new List<XUiC_ListEntry>();
    private XUiC_TextInput searchInput;
    private string search = "";
    private int selectedEntryIndex = -1;
    private T selectedEntry;

    public event XUiEvent_ListSelectionChangedEventHandler<T> SelectionChanged;

    public int SelectedEntryIndex
    {
        get => selectedEntryIndex;
        set
        {
            if (value >= filteredEntries.Count)
                value = -1;
            T previous = selectedEntry;
            selectedEntryIndex = value;
            selectedEntry = SelectedEntry;
            for (int i = 0; i < rows.Count; i++)
            {
                if (rows[i].ViewComponent is XUiV_Button button)
                    button.Selected = i == value;
            }
            if (!ReferenceEquals(previous, selectedEntry))
                SelectionChanged?.Invoke(this, previous, selectedEntry);
        }
    }

    public T SelectedEntry => selectedEntryIndex >= 0 && selectedEntryIndex < filteredEntries.Count ? filteredEntries[selectedEntryIndex] : null;

    public override void Init()
    {
        base.Init();
        rows.AddRange(GetChildrenByType<XUiC_ListEntry>());
        foreach (XUiC_ListEntry row in rows)
            row.OnPress += (_sender, _button) => SelectedEntryIndex = rows.IndexOf((XUiC_ListEntry)_sender);
        searchInput = GetChildById("searchInput") as XUiC_TextInput;
        if (searchInput != null)
        {
            searchInput.OnChangeHandler += (_sender, _text, _fromCode) =>
            {
                search = _text;
                RebuildList();
            };
        }
    }

    public virtual void RebuildList(bool _resetFilter = false)
    {
        if (_resetFilter)
        {
            search = "";
            if (searchInput != null)
                searchInput.Text = "";
        }
        filteredEntries.Clear();
        filteredEntries.AddRange(allEntries.Where(e => e.MatchesSearch(search)));
        for (int i = 0; i < rows.Count; i++)
        {
            rows[i].Entry = i < filteredEntries.Count ? filteredEntries[i] : null;
            rows[i].ViewComponent.IsVisible = rows[i].Entry != null;
        }
        RefreshBindings();
    }
}

public delegate void XUiEvent_TabSelectorChanged(int _tabIndex, XUiC_TabSelectorTab _tab);

public class XUiC_TabSelectorTab : XUiController
{
}

public class XUiC_TabSelectorButton : XUiController
{
    public XUiC_SimpleButton simpleButton;

    public override void Init()
    {
        simpleButton = GetChildByType<XUiC_SimpleButton>();
        base.Init();
    }
}

/// <summary>
/// Shows one of its tabs at a time; each button selects the tab of its index.
/// </summary>
public class XUiC_TabSelector : XUiController
{
    private List<XUiC_TabSelectorButton> buttons;
    private List<XUiC_TabSelectorTab> tabs;
    private int selectedTabIndex = -1;

    public event XUiEvent_TabSelectorChanged OnTabChanged;

    public int SelectedTabIndex
    {
        get => selectedTabIndex;
        set
        {
            if (value < 0 || value >= tabs.Count || value == selectedTabIndex)
                return;
            selectedTabIndex = value;
            for (int i = 0; i < buttons.Count; i++)
            {
                if (buttons[i].simpleButton?.Button != null)
                    buttons[i].simpleButton.Button.Selected = i == value;
            }
            for (int i = 0; i < tabs.Count; i++)
                tabs[i].ViewComponent.IsVisible = i == value;
            OnTabChanged?.Invoke(value, tabs[value]);
        }
    }

    public override void Init()
    {
        base.Init();
        buttons = GetChildrenByType<XUiC_TabSelectorButton>();
        tabs = GetChildrenByType<XUiC_TabSelectorTab>();
        foreach (XUiC_TabSelectorButton button in buttons)
        {
            if (button.simpleButton != null)
                button.simpleButton.OnPressed += (_sender, _mouseButton) => SelectedTabIndex = buttons.IndexOf(button);
        }
    }

    public override void OnOpen()
    {
        base.OnOpen();
        selectedTabIndex = -1;
        SelectedTabIndex = 0;
    }
}

/// <summary>
/// The game's main menu. New Game and Continue Game open the game's new/continue screen.
/// </summary>
public class XUiC_MainMenu : XUiController
{
    public static string ID = "mainMenu";

    public override void Init()
    {
        base.Init();
        if (GetChildById("btnNewGame") is XUiC_Button newGame)
            newGame.OnPress += (_sender, _button) => XUiC_NewContinueGame.Open(xui, windowGroup, true);
        if (GetChildById("btnContinueGame") is XUiC_Button continueGame)
            continueGame.OnPress += (_sender, _button) => XUiC_NewContinueGame.Open(xui, windowGroup, false);
    }
}

/// <summary>
/// The game's pause menu. Resume closes it.
/// </summary>
public class XUiC_InGameMenuWindow : XUiController
{
    public static string ID = "inGameMenu";
    protected bool continueGamePause;

    public override void Init()
    {
        base.Init();
        if (GetChildById("btnResume") is XUiC_SimpleButton resume)
            resume.OnPressed += (_sender, _button) => xui.playerUI.windowManager.Close(windowGroup, false);
    }
}

/// <summary>
/// The game's message box; the URL confirmation asks whether to open the address.
/// </summary>
public class XUiC_MessageBoxWindowGroup : XUiController
{
    public static string ID = "messageBox";

    public override void Init()
    {
        base.Init();
        if (GetChildById("btnOk") is XUiC_Button ok)
            ok.OnPress += (_sender, _button) => xui.playerUI.windowManager.Close(windowGroup, false);
    }

    /// <summary>
    /// The OK button only closes the box here, so nothing in this stub opens the address; the
    /// game's dialog opens it once the player confirms.
    /// </summary>
    public static void ShowUrlConfirmationDialog(XUi _xui, string _url)
    {
        var messageBox = _xui.WindowGroups[ID].Controller;
        ((XUiV_Label)messageBox.GetChildById("lblText").ViewComponent).Text = string.Format(Localization.Get("xuiUrlConfirmation"), _url);
        _xui.playerUI.windowManager.Open(ID, true);
    }
}

/// <summary>
/// The game's dialog that waits for the key of a new binding: the next key pressed replaces the
/// action's keyboard binding, Cancel keeps it.
/// </summary>
public class XUiC_OptionsControlsNewBinding : XUiController
{
    public static string ID = "newBinding";
    private PlayerAction action;

    /// <summary>
    /// The _forController argument is ignored in this stub, so a keyboard binding is always the one
    /// replaced; the game's dialog uses it to wait for a controller input instead.
    /// </summary>
    public static void GetNewBinding(XUi _xui, PlayerAction _action, bool _forController)
    {
        var dialog = (XUiC_OptionsControlsNewBinding)_xui.WindowGroups[ID].Controller;
        dialog.action = _action;
        ((XUiV_Label)dialog.GetChildById("lblAction").ViewComponent).Text = _action.Name;
        _xui.playerUI.windowManager.Open(ID, true);
    }

    /// <summary>
    /// The key comes in as text from the caller, whereas the game's dialog listens through
    /// InControl for whatever input the player presses next.
    /// </summary>
    public void KeyPressed(string _key)
    {
        action.UnbindBindingsOfType(false);
        action.AddBinding(new BindingSource(_key));
        xui.playerUI.windowManager.Close(windowGroup, false);
    }

    public override void Update(float _dt)
    {
        base.Update(_dt);
        if (xui.playerUI.playerInput.PermanentActions.Cancel.WasReleased)
            xui.playerUI.windowManager.Close(windowGroup, false);
    }
}

/// <summary>
/// The game's New Game / Continue Game screen: the world and game name, Start and Back.
/// </summary>
public class XUiC_NewContinueGame : XUiController
{
    public static string ID = "newContinueGame";
    public bool IsNewGame;
    private XUiWindowGroup openedFrom;

    public static void Open(XUi _xui, XUiWindowGroup _from, bool _isNewGame)
    {
        var screen = _xui.GetChildByType<XUiC_NewContinueGame>();
        screen.IsNewGame = _isNewGame;
        screen.openedFrom = _from;
        _xui.playerUI.windowManager.Close(_from, false);
        _xui.playerUI.windowManager.Open(ID, true);
    }

    public override void Init()
    {
        base.Init();
        if (GetChildById("btnStart") is XUiC_Button start)
            start.OnPress += (_sender, _button) => StartGame();
        if (GetChildById("btnBack") is XUiC_Button back)
            back.OnPress += (_sender, _button) => Back();
        if (GetChildById("txtWorld") is XUiC_TextInput world)
            world.OnChangeHandler += (_sender, _text, _fromCode) => GamePrefs.Set(EnumGamePrefs.GameWorld, _text);
        if (GetChildById("txtGame") is XUiC_TextInput game)
            game.OnChangeHandler += (_sender, _text, _fromCode) => GamePrefs.Set(EnumGamePrefs.GameName, _text);
    }

    public override void OnOpen()
    {
        base.OnOpen();
        (GetChildById("txtWorld") as XUiC_TextInput).Text = GamePrefs.GetString(EnumGamePrefs.GameWorld);
        (GetChildById("txtGame") as XUiC_TextInput).Text = GamePrefs.GetString(EnumGamePrefs.GameName);
    }

    [XuiXmlBinding("isNewGame")]
    public bool IsNewGameBinding() => IsNewGame;

    private void StartGame()
    {
        xui.playerUI.windowManager.Close(windowGroup, false);
        GameManager.Instance.StartAsServer(true);
    }

    private void Back()
    {
        xui.playerUI.windowManager.Close(windowGroup, false);
        xui.playerUI.windowManager.Open(openedFrom, true);
    }
}
