// The start: the scene the Unity editor held, built in code. Its order stands for the script execution order:
// the roots are built inactive, then activated (Managers, then Canvas), which runs the Awakes in hierarchy order.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using LS3Client;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The one menu MenuController stacks: shortcuts to the screens the footer ends with, and restoring purchases.</summary>
internal class GameMenu : MenuBehaviour { }

internal static partial class Scene
{
    /// <summary>
    /// The bank, online and settings screens are filled by these three methods. Build calls them
    /// after the owned lists and before the menus, each with the screen transform made for that
    /// name.
    /// </summary>
    static partial void BuildBank(Transform bankScreen);
    static partial void BuildOnline(Transform onlineScreen);
    static partial void BuildSettings(Transform settingsScreen);

    /// <summary>Scene objects the other parts of the start wire to: the InAppController, the UI root.</summary>
    internal static InAppController InApp;
    /// <summary>
    /// Assigned in Build before anything is made under it, so other parts of the start can reach
    /// the UI root while the scene is still inactive.
    /// </summary>
    internal static Transform Canvas;

    /// <summary>The data files in load order: the entities before the events, objectives and actions whose expressions read them.</summary>
    private static readonly string[] s_dataFiles = { "PlayerStatesData", "ItemsData", "ActivitiesData", "JobsData", "ImpactsData", "EventsData", "ObjectivesData", "ActionsData" };
    /// <summary>
    /// One order serves both the GameScreen children of GameScreens and the footer buttons. Each
    /// name is also the text id of its screen's title and button. Only "main" starts enabled.
    /// </summary>
    private static readonly string[] s_screens = { "main", "items", "activities", "jobs", "objectives", "events", "bank", "online", "settings" };
    /// <summary>
    /// MakeList gives s_row1 to a list's m_color1 or m_color field and s_row2 to its m_color2
    /// field.
    /// </summary>
    private static readonly Color s_row1 = new Color(0.3f, 0.6f, 0.9f), s_row2 = new Color(0.5f, 0.4f, 0.9f);
    /// <summary>
    /// Used for the good and bad description colours of impacts and objectives and for action
    /// buttons' money and gold changes; s_plus is also each scheme's HeadMoney.
    /// </summary>
    private static readonly Color s_plus = new Color(0.2f, 0.8f, 0.2f), s_minus = new Color(0.9f, 0.2f, 0.2f);

    /// <summary>
    /// The port reaches only the Client's Port field; everything else is fixed here or read from
    /// the data files next to the executable.
    /// </summary>
    internal static void Build(int port)
    {
        // The camera is built active and tagged, so Unity's Camera.main finds it by that tag.
        GameObject camera = Make("MainCamera", null);
        camera.tag = "MainCamera";
        Add<Camera>(camera);
        // The third argument false builds the root inactive, so nothing under it wakes until
        // activated at the end of Build.
        Transform managers = Make("Managers", null, false).transform;
        Transform canvas = Canvas = Make("Canvas", null, false).transform;

        #region Managers
        // The strings first: loading the save raises notifications, which are translated.
        Make<LanguageController>("LanguageController", managers);
        // Kept so the great notification and the two notification prefabs can be handed to it once
        // they are built, near the end.
        NotificationCenter notifications = Make<NotificationCenter>("NotificationCenter", managers);
        GameController game = Make<GameController>("GameController", managers);
        Add<GameDataFileLoader>(game.gameObject);
        // The field is named as a string, so renaming it in GameController goes unnoticed by the
        // compiler. DataFiles gives the assets in s_dataFiles order.
        Set(game, "m_dataFilesAssets", DataFiles());
        game.Light = Scheme("Light", Color.white, new Color(0.15f, 0.15f, 0.2f));
        game.Dark = Scheme("Dark", new Color(0.12f, 0.12f, 0.16f), Color.white);
        // Receives the port from the command line; LoginController lives on the same object.
        Client client = Make<Client>("Client", managers);
        Set(client, "Port", port);
        Add<LoginController>(client.gameObject);
        GameObject fader = Make("ScreenFader", managers);
        Need<CanvasGroup>(fader);
        ScreenFader screenFader = Add<ScreenFader>(fader);
        // The background is a RawImage child with BackgroundImage added, and is handed straight to
        // the fader's public field.
        screenFader.m_backgroundImg = Add<BackgroundImage>(Make<RawImage>("Background", fader.transform).gameObject);
        Add<FaderMask>(MakeImage("Mask", fader.transform).gameObject);
        Make<AdController>("AdController", managers);
        Purchaser purchaser = Make<Purchaser>("Purchaser", managers);
        InApp = Make<InAppController>("InAppController", managers);
        Impacts impacts = Make<Impacts>("Impacts", managers);
        MenuController menus = Make<MenuController>("MenuController", managers);
        // Menus are reset whenever the game restarts, through this static event.
        GameController.OnGameRestart += menus.OnGameReset;
        #endregion

        #region Header
        Transform header = Make("Header", canvas).transform;
        // One up and one down arrow prefab, kept under Prefabs and shared by every arrow pair:
        // money and each need's current and maximum values.
        ChangeValueArrow up = Arrow("ArrowUp", ChangeValueArrow.ArrowType.UP), down = Arrow("ArrowDown", ChangeValueArrow.ArrowType.DOWN);
        TextMeshProUGUI money = MakeTmp("Money", header);
        Set(Add<MoneyCounter>(money.gameObject), "m_changeValueArrows", Arrows("MoneyArrows", money.transform, up, down));
        Add<MoneyChange>(MakeTmp("MoneyChange", header).gameObject);
        Add<GoldCounter>(MakeTmp("Gold", header).gameObject);
        // Kept so its text can be filled at the end, once Player's day state exists.
        TextMeshProUGUI day = MakeTmp("Day", header);
        // Each need gets a StateController bound by state name. Cap names its object, e.g.
        // "energy" becomes "Energy".
        foreach (string need in new[] { "energy", "mood", "hunger" })
        {
            GameObject go = Make(Cap(need), header);
            Image bar = MakeImage("Bar", go.transform);
            StateController state = Add<StateController>(go);
            Set(state, "m_img", bar);
            Set(state, "m_state", need);
            Set(state, "m_name", MakeTmp("Name", go.transform));
            Set(state, "m_currentValueText", MakeTmp("Value", go.transform));
            Set(state, "m_maxValueText", MakeTmp("Max", go.transform));
            Set(state, "m_currentStateChangeArrows", Arrows("ValueArrows", go.transform, up, down));
            Set(state, "m_maxStateChangeArrows", Arrows("MaxArrows", go.transform, up, down));
            Set(state, "m_increaseParticleSystem", Make<ParticleSystem>("Particles", go.transform));
        }
        // Impact icons go under the header. The two prefabs differ only in their "+" or "-" label.
        impacts.Parent = Make("ImpactIcons", header).transform;
        impacts.PositivePrefab = ImpactIconPrefab("ImpactPositive", "+");
        impacts.NegativePrefab = ImpactIconPrefab("ImpactNegative", "-");
        PauseMenu pause = Make<PauseMenu>("PauseMenu", header);
        // The pause button calls Pause directly, while the unpause button is also stored in
        // PauseMenu's m_unpauseButton field.
        TrButton("Pause", pause.transform, "pause", pause.Pause);
        Set(pause, "m_unpauseButton", TrButton("Unpause", pause.transform, "resume", pause.UnPause));
        #endregion

        #region Screens and footer
        GameScreens screens = Make<GameScreens>("GameScreens", canvas);
        var screen = new Dictionary<string, Transform>();
        foreach (string name in s_screens)
        {
            GameObject go = Make(name, screens.transform);
            Need<CanvasGroup>(go);
            Add<Animator>(go);
            // Only the main screen starts enabled; the others wait for SetScreen.
            Add<GameScreen>(go).ScreenEnabled = name == "main";
            Label("Title", go.transform, name);
            screen[name] = go.transform;
        }
        Transform footer = Make("Footer", canvas).transform;
        foreach (string name in s_screens)
        {
            // Since C# 5 each foreach pass captures its own name, so every button opens its own
            // screen. m_graphics also collects inactive children.
            MultiImageButton button = TrButton<MultiImageButton>("Screen" + Cap(name), footer, name, () => screens.SetScreen(name));
            button.m_graphics = button.GetComponentsInChildren<Graphic>(true);
        }
        // Opens the menu by object name, so it must match the "GameMenu" object made under Menus
        // below.
        TrButton("MenuOpen", footer, "menu", () => menus.Open("GameMenu"));
        #endregion

        #region Main screen
        Transform main = screen["main"];
        Transform tabs = Make("CategoryTabs", main).transform;
        Categories categories = Make<Categories>("Categories", main);
        // One action button prefab is shared by all categories. The JobElement prefab is also
        // shared with JobList on the jobs screen.
        GameObject actionButton = ActionButtonPrefab();
        JobElement jobElement = ElementPrefab<JobElement>("JobElement");
        // "general" comes first, and only it starts enabled. "inapp" gets InAppCategory. Every
        // category also gets a tab button.
        foreach (string name in ActionCategories())
        {
            GameObject go = Make(name, categories.transform);
            Need<CanvasGroup>(go);
            Add<Animator>(go);
            Category category = name == "inapp" ? Add<InAppCategory>(go) : Add<Category>(go);
            Set(category, "m_actionButtonPrefab", actionButton);
            Set(category, "m_categoryEnabled", name == "general");
            Set(category, "m_noActionsText", Label("NoActions", go.transform, "no_actions"));
            Add<VerticalLayoutGroup>(Make("Buttons", go.transform));
            TrButton("Category" + Cap(name), tabs, name, () => categories.SetCurrentCategory(name));
        }
        // The held job with its level and experience (rows of JobList repeat it on the jobs screen).
        Set(MakeList<JobScreen>("JobScreen", main, "m_parent", "no_jobs"), "m_elementPrefab", jobElement);
        // The same prefab is registered as the "ProgressView" resource inside ProgressViewPrefab.
        ProgressView progressView = ProgressViewPrefab();
        GameObject bonus = Make("EarnMoneyBonus", main);
        Add<AudioSource>(bonus);
        EarnMoneyBonus earnBonus = Add<EarnMoneyBonus>(bonus);
        Set(earnBonus, "m_progressViewPrefab", progressView);
        Set(earnBonus, "m_progressColor", new Color(1f, 0.8f, 0.2f));
        Set(earnBonus, "m_particleSystem", Make<ParticleSystem>("Particles", bonus.transform));
        BuildFallingCoins(main);
        #endregion

        #region Owned lists, objectives, events
        // ItemsList and JobList share this item row prefab.
        ItemElement itemElement = ElementPrefab<ItemElement>("ItemElement");
        Set(MakeList<ItemsList>("ItemsList", screen["items"], "m_itemsParent", "no_items"), "m_itemElementPrefab", itemElement);
        Set(MakeList<ActivitiesList>("ActivitiesList", screen["activities"], "m_parent", "no_activities"), "m_elementPrefab", ElementPrefab<ActivityElement>("ActivityElement"));
        // JobList gets both the item row and the job row prefabs.
        JobList jobList = MakeList<JobList>("JobList", screen["jobs"], "m_parent", "no_jobs");
        Set(jobList, "m_itemElementPrefab", itemElement);
        Set(jobList, "m_jobElement", jobElement);
        // Each list is made by MakeList, which adds its empty text, rows parent and striping
        // colours.
        ObjectivesList objectives = MakeList<ObjectivesList>("ObjectivesList", screen["objectives"], "m_parent", "no_objectives");
        Set(objectives, "m_elementPrefab", ObjectiveElementPrefab());
        EventList events = MakeList<EventList>("EventList", screen["events"], "m_itemsParent", "no_events");
        Set(events, "m_elementPrefab", EventElementPrefab());
        #endregion

        // These run after the owned lists and before the menus, so the menus' buttons can already
        // switch to these screens.
        BuildBank(screen["bank"]);
        BuildOnline(screen["online"]);
        BuildSettings(screen["settings"]);

        #region Menus and pop-ups
        Transform menusParent = Make("Menus", canvas).transform;
        // The object name must stay "GameMenu", because the footer's menu button opens it by that
        // name.
        GameMenu gameMenu = Make<GameMenu>("GameMenu", menusParent);
        Label("Title", gameMenu.transform, "menu");
        // Each shortcut closes every open menu before switching, so the chosen screen is not left
        // behind a menu.
        foreach (string name in new[] { "objectives", "events", "online", "settings" })
            TrButton("Menu" + Cap(name), gameMenu.transform, name, () => { MenuController.CloseAll(); screens.SetScreen(name); });
        TrButton("RestorePurchases", gameMenu.transform, "restore_purchases", purchaser.RestorePurchases);
        menus.MenusParent = menusParent;
        menus.FooterUIParent = footer;
        // The close button sits under the menus parent, beside the menus it closes.
        menus.CloseButton = TrButton("MenuClose", menusParent, "close", menus.CloseButtonPress);

        Make("ProgressViews", canvas);

        // Built inactive and handed to Impacts, which shows it for an icon.
        ImpactInfo impactInfo = impacts.ImpactInfo = Make<ImpactInfo>("ImpactInfo", canvas, false);
        Set(impactInfo, "m_name", MakeTmp("Name", impactInfo.transform));
        Set(impactInfo, "m_daysLeft", MakeTmp("DaysLeft", impactInfo.transform));
        Set(impactInfo, "m_description", MakeTmp("Description", impactInfo.transform));
        Set(impactInfo, "m_descriptionPositiveColor", s_plus);
        Set(impactInfo, "m_descriptionNegativeColor", s_minus);

        // Its question and two buttons are built inactive with the confirmation.
        ActionConfirmation confirmation = Make<ActionConfirmation>("ActionConfirmation", canvas);
        Label("Question", confirmation.transform, "restart_confirm", false);
        TrButton("ConfirmYes", confirmation.transform, "yes", confirmation.YesButtonClick, false);
        TrButton("ConfirmNo", confirmation.transform, "no", confirmation.NoButtonClick, false);

        // Built inactive; the share button gets FacebookShare, and the close button calls
        // CloseNotification.
        GameObject great = Make("GreatNotification", canvas, false);
        Add<AudioSource>(great);
        GreatNotification greatNotification = Add<GreatNotification>(great);
        Set(greatNotification, "m_backgroundImage", Add<Image>(great));
        Set(greatNotification, "m_text", MakeTmp("Text", great.transform));
        Make<ParticleSystem>("Particles", great.transform);
        // No click handler is passed here; the button only carries FacebookShare.
        Button share = TrButton("FacebookShare", great.transform, "share");
        greatNotification.FacebookShareButton = Add<FacebookShare>(share.gameObject);
        TrButton("GreatClose", great.transform, "close", greatNotification.CloseNotification);
        Set(notifications, "m_greatNotification", greatNotification);
        Set(notifications, "m_notificationPrefab", EventNotificationPrefab());
        Set(notifications, "m_commonNotificationPrefab", CommonNotificationPrefab());
        #endregion

        // Managers wake first, so the controllers and the loaded data exist before any Canvas
        // component wakes.
        managers.gameObject.SetActive(true);
        canvas.gameObject.SetActive(true);

        // Runs after activation, so the rows the lists have made under the canvas by now are
        // found. Only those present at this point are renamed.
        Rename(canvas);
        // The handler runs only on changes, so the line after it writes the first text. Both cast
        // or read the day as a whole number, e.g. "DAY: 12".
        State dayState = Player.Instance.GetPlayerState("day");
        dayState.OnStateChanged += s => day.text = LanguageController.GetStringByID("day").ToUpper() + ": " + (int)s.Value;
        day.text = LanguageController.GetStringByID("day").ToUpper() + ": " + Player.Instance.Day;
    }

    #region Managers' assets
    /// <summary>The data text assets: the xml files copied next to the exe, named as the loader's roots, in load order.</summary>
    private static TextAsset[] DataFiles()
    {
        // Files missing from the Data folder are skipped without notice. The rest keep s_dataFiles
        // order and carry their name without the extension.
        string folder = Path.Combine(AppContext.BaseDirectory, "Data");
        return s_dataFiles.Where(n => File.Exists(Path.Combine(folder, n + ".xml")))
            .Select(n => new TextAsset(File.ReadAllText(Path.Combine(folder, n + ".xml"))) { name = n }).ToArray();
    }

    /// <summary>The action categories in the data, lowercased as Category compares them; no category is "general".</summary>
    private static List<string> ActionCategories()
    {
        // Category names are lowercased and kept once each, e.g. "Food" and "food" give one
        // "food". Actions with no category add nothing, since they belong to "general".
        var names = new List<string> { "general" };
        XmlDocument doc = new XmlDocument();
        doc.Load(Path.Combine(AppContext.BaseDirectory, "Data", "ActionsData.xml"));
        foreach (XmlNode n in doc.SelectNodes("/ActionsData/action"))
        {
            // A missing attribute gives null through ?. and then an empty string, which the next
            // test skips.
            string c = n.Attributes["category"]?.Value.ToLower() ?? string.Empty;
            if (c != string.Empty && !names.Contains(c))
                names.Add(c);
        }
        return names;
    }

    /// <summary>
    /// Text-coloured fields get the given text colour. Lines and highlighted or pressed header
    /// buttons share one blue, gold gets yellow, and money gets s_plus.
    /// </summary>
    private static ColorScheme Scheme(string name, Color background, Color text)
    {
        ColorScheme s = ScriptableObject.CreateInstance<ColorScheme>();
        s.name = s.Name = name;
        s.BackgroundColor = background;
        s.DefaultColor = s.StatsTextColor = s.HeadDay = s.Header_btn_normal = text;
        s.Header_btn_highlighted = s.Header_btn_pressed = s.Line = new Color(0.4f, 0.6f, 0.9f);
        s.HeadGold = new Color(1f, 0.8f, 0.2f);
        s.HeadMoney = s_plus;
        return s;
    }
    #endregion

    #region Prefabs
    /// <summary>
    /// Made under Prefabs, so the arrow is a template and never shown itself.
    /// </summary>
    private static ChangeValueArrow Arrow(string name, ChangeValueArrow.ArrowType type)
    {
        GameObject go = Make(name, Prefabs);
        Add<Animator>(go);
        ChangeValueArrow arrow = Add<ChangeValueArrow>(go);
        arrow.Type = type;
        return arrow;
    }

    private static ChangeValueArrows Arrows(string name, Transform parent, ChangeValueArrow up, ChangeValueArrow down)
    {
        ChangeValueArrows arrows = Make<ChangeValueArrows>(name, parent);
        Set(arrows, "m_arrowUp", up);
        Set(arrows, "m_arrowDown", down);
        return arrows;
    }

    /// <summary>
    /// A button whose label marks the sign, with ImpactIcon added; Impacts picks one prefab by the
    /// impact's type.
    /// </summary>
    private static ImpactIcon ImpactIconPrefab(string name, string label)
    {
        Button button = MakeButton(name, Prefabs, label);
        Add<Animator>(button.gameObject);
        return Add<ImpactIcon>(button.gameObject);
    }

    /// <summary>
    /// A 300 by 60 button prefab. Its money and gold change texts get s_plus or s_minus by sign.
    /// </summary>
    private static GameObject ActionButtonPrefab()
    {
        GameObject go = Make("ActionButton", Prefabs);
        ((RectTransform)go.transform).sizeDelta = new Vector2(300f, 60f);
        Need<Button>(go).targetGraphic = Need<Image>(go);
        ActionButton button = Add<ActionButton>(go);
        Set(button, "m_text", MakeTmp("Name", go.transform));
        Set(button, "m_description", MakeTmp("Description", go.transform));
        Set(button, "m_moneyChangeText", MakeTmp("MoneyChange", go.transform));
        Set(button, "m_goldChangeText", MakeTmp("GoldChange", go.transform));
        Set(button, "m_delayImage", MakeImage("Delay", go.transform));
        Set(button, "m_moneyChangeColorPlus", s_plus);
        Set(button, "m_moneyChangeColorMinus", s_minus);
        Set(button, "m_goldChangeColorPlus", s_plus);
        Set(button, "m_goldChangeColorMinus", s_minus);
        return go;
    }

    /// <summary>Registered for Resources.Load("ProgressView"), the path ProgressView.Get loads it by.</summary>
    private static ProgressView ProgressViewPrefab()
    {
        GameObject go = Make("ProgressView", Prefabs);
        ((RectTransform)go.transform).sizeDelta = new Vector2(300f, 40f);
        CanvasGroup group = Add<CanvasGroup>(go);
        ProgressView view = Add<ProgressView>(go);
        Set(view, "m_border", Add<Image>(go));
        Set(view, "m_name", MakeTmp("Name", go.transform));
        Set(view, "m_progress", MakeImage("Progress", go.transform));
        Set(view, "m_progressText", MakeTmp("Text", go.transform));
        Set(view, "m_canvasGroup", group);
        // Registering lets ProgressView.Get load it by this path at run time.
        Host.RegisterResource("ProgressView", go);
        return view;
    }

    private static CommonNotification CommonNotificationPrefab()
    {
        GameObject go = Make("CommonNotification", Prefabs);
        Add<CanvasGroup>(go);
        CommonNotification n = Add<CommonNotification>(go);
        Set(n, "m_text", MakeTmp("Text", go.transform));
        return n;
    }

    private static EventNotification EventNotificationPrefab()
    {
        GameObject go = Make("EventNotification", Prefabs);
        Add<CanvasGroup>(go);
        EventNotification n = Add<EventNotification>(go);
        Set(n, "m_text", MakeTmp("Text", go.transform));
        Set(n, "m_leftBorder", MakeImage("LeftBorder", go.transform));
        Set(n, "m_rightBorder", MakeImage("RightBorder", go.transform));
        return n;
    }
    #endregion

    /// <summary>A list with its rows parent and its striping colours; its empty text (shown until a row is) above the rows.</summary>
    private static T MakeList<T>(string name, Transform screen, string rowsField, string emptyId) where T : MonoBehaviour
    {
        // The empty text is created before the Rows child, so it stays above the rows. The list
        // field name for the rows parent differs by list type and is passed in.
        T list = Make<T>(name, screen);
        Set(list, "m_noItemsText", Label("NoItems", list.transform, emptyId).gameObject);
        Set(list, rowsField, (RectTransform)Make("Rows", list.transform).transform);
        // The lookup asks for non-public instance fields, so only colour fields declared on T
        // itself are set. Private fields declared in a base class are not found this way.
        foreach (string field in new[] { "m_color1", "m_color", "m_color2" })
            if (typeof(T).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic) != null)
                Set(list, field, field == "m_color2" ? s_row2 : s_row1);
        return list;
    }

    /// <summary>A row of ItemsList, ActivitiesList, JobList or JobScreen.</summary>
    private static T ElementPrefab<T>(string name) where T : EntityElement
    {
        // The sell button is built by hand, so its text child is assigned separately. The children
        // "Sell" and "SellAll" must keep these names, because Rename finds them by name.
        GameObject go = Make(name, Prefabs);
        T e = Add<T>(go);
        Set(e, "m_leftLine", MakeImage("LeftLine", go.transform));
        Set(e, "m_name", MakeTmp("Name", go.transform));
        // Only JobElement declares m_levelName, so only job rows get the extra text.
        if (e is JobElement)
            Set(e, "m_levelName", MakeTmp("LevelName", go.transform));
        Set(e, "m_states", MakeTmp("States", go.transform));
        GameObject bar = Make("Experience", go.transform);
        ProgressBar progress = Add<ProgressBar>(bar);
        Set(progress, "m_img", MakeImage("Fill", bar.transform));
        Set(progress, "m_text", MakeTmp("Text", bar.transform));
        Set(e, "m_progressBar", progress);
        GameObject sell = Make("Sell", go.transform);
        Need<Button>(sell).targetGraphic = Need<Image>(sell);
        Set(e, "m_sellButton", sell.GetComponent<Button>());
        Set(e, "m_sellButtonText", MakeTmp("Text", sell.transform));
        // No handler is passed; EntityElement's Awake adds its own listeners to both buttons.
        Set(e, "m_sellAllButton", TrButton("SellAll", go.transform, "sell_all", null, false));
        Set(e, "m_rightLine", MakeImage("RightLine", go.transform));
        return e;
    }

    /// <summary>
    /// The lists name each row by its entity or objective; the buttons inside get that name too, so each can be
    /// typed: Sell_ID, SellAll_ID, Leave_ID (activities), Quit_ID (jobs), Share_ID (achieved objectives).
    /// </summary>
    private static void Rename(Transform root)
    {
        // For example, a job row named "taxi" gets "Quit_taxi" and "SellAll_taxi". A second pass
        // would no longer find "Sell", and Find would return null.
        foreach (EntityElement e in root.GetComponentsInChildren<EntityElement>(true))
        {
            string verb = e is JobElement ? "Quit_" : e is ActivityElement ? "Leave_" : "Sell_";
            e.transform.Find("Sell").name = verb + e.name;
            e.transform.Find("SellAll").name = "SellAll_" + e.name;
        }
        // An achieved objective's share button takes its row's name, e.g. "Share_" plus that name.
        foreach (TwitterShare t in root.GetComponentsInChildren<TwitterShare>(true))
            t.name = "Share_" + t.transform.parent.name;
    }

    private static ObjectiveElement ObjectiveElementPrefab()
    {
        // The canvas group on the row root is the achieve group. s_plus and s_minus colour good
        // and bad description lines.
        GameObject go = Make("ObjectiveElement", Prefabs);
        ObjectiveElement e = Add<ObjectiveElement>(go);
        Set(e, "m_achieveCanvasGroup", Add<CanvasGroup>(go));
        Set(e, "m_leftLine", MakeImage("LeftLine", go.transform));
        Set(e, "m_text", MakeTmp("Name", go.transform));
        Set(e, "m_description", MakeTmp("Description", go.transform));
        Set(e, "m_achieveText", Label("Achieved", go.transform, "achieved"));
        // The share button carries TwitterShare, which Rename later names after this row.
        Add<TwitterShare>(TrButton("TwitterShare", go.transform, "share").gameObject);
        Set(e, "m_rightLine", MakeImage("RightLine", go.transform));
        Set(e, "m_descriptionPositiveColor", s_plus);
        Set(e, "m_descriptionNegativeColor", s_minus);
        return e;
    }

    private static EventElement EventElementPrefab()
    {
        GameObject go = Make("EventElement", Prefabs);
        EventElement e = Add<EventElement>(go);
        Set(e, "m_leftLine", MakeImage("LeftLine", go.transform));
        Set(e, "m_text", MakeTmp("Text", go.transform));
        Set(e, "m_dayText", MakeTmp("Day", go.transform));
        Set(e, "m_rightLine", MakeImage("RightLine", go.transform));
        return e;
    }

    /// <summary>The mini-game: coins fall from above the rect's top through 900 units; a coin is caught by clicking it.</summary>
    private static void BuildFallingCoins(Transform parent)
    {
        // The game area and the coins container are both 400 by 800.
        GameObject go = Make("FallingCoins", parent);
        ((RectTransform)go.transform).sizeDelta = new Vector2(400f, 800f);
        Add<AudioSource>(go);
        FallingCoins coins = Add<FallingCoins>(go);
        coins.Content = Make("CoinsGame", go.transform);
        Label("Title", coins.Content.transform, "catch_coins");
        coins.MoneyCollected = MakeTmp("CoinsMoney", coins.Content.transform);
        Label("LivesLabel", coins.Content.transform, "lives");
        coins.LivesLeft = MakeTmp("CoinsLives", coins.Content.transform);
        coins.CoinsContainer = Make("Coins", coins.Content.transform);
        ((RectTransform)coins.CoinsContainer.transform).sizeDelta = new Vector2(400f, 800f);
        coins.CollectPS = Make<ParticleSystem>("CollectParticles", coins.Content.transform);
        GameObject coin = Make("Coin", Prefabs);
        Need<Button>(coin).targetGraphic = Need<Image>(coin);
        coins.Prefab = Add<FallingCoins_Coin>(coin);
        // The 5-value coin is larger and faster than the 1-value coin, with a chance of 0.2
        // against 1.
        coins.Templates = new List<FallingCoins.CoinTemplate>
        {
            new FallingCoins.CoinTemplate { Value = 1f, Scale = 1f, Velocity = 60f, Chance = 1f, Color = new Color(1f, 0.8f, 0.2f) },
            new FallingCoins.CoinTemplate { Value = 5f, Scale = 1.5f, Velocity = 90f, Chance = 0.2f, Color = new Color(1f, 0.5f, 0.1f) },
        };
    }

    /// <summary>
    /// This fails on an empty string, because s[0] does not exist. Every caller passes a non-empty
    /// literal or category name.
    /// </summary>
    private static string Cap(string s)
    {
        return char.ToUpper(s[0]) + s.Substring(1);
    }
}
