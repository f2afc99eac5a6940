// The start: the online screen and the online pop-ups built in code: chat, top lists, profiles, bans,
// nickname registration, version check, daily bonus and offline income.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Start only: names a chat bubble or a channel toggle made from a prefab after what it shows (ChatMessage7,
/// ChannelPublic), so a typed click can pick one. Chat and ChatChannelList fill the copy right after Instantiate,
/// before its Start.
/// </summary>
internal class TypedName : MonoBehaviour
{
    private void Start()
    {
        MessageBubble bubble = GetComponent<MessageBubble>();
        if (bubble != null && bubble.Message != null)
            name = "ChatMessage" + bubble.Message.ID;
        ChatChannelToggle toggle = GetComponent<ChatChannelToggle>();
        if (toggle != null && toggle.ToggleChannel != null)
            name = "Channel" + toggle.ToggleChannel.Name.Replace(" ", string.Empty);
    }
}

internal static partial class Scene
{
    private static readonly Color s_ownRow = new Color(1f, 0.85f, 0.3f);

    /// <summary>
    /// Typed names, on the online screen: OpenChat, TopPlayersOpen, TopClose. In the chat (global, so it hears the
    /// server on every screen): ChannelPublic/ChannelAdmins, ChatInput, ChatSend, ChatClose, ChatMessageN (a
    /// message), then ChatReply, ChatProfile, ChatBan, ChatActionsClose. Pop-ups: PlayerInfoClose; BanReason,
    /// BanConfirm, BanClose; NicknameInput, SexAlien/SexMale/SexFemale, NicknameSave, NicknameLater; UpdateClose;
    /// DailyBonusClose; OfflineIncomeClose.
    /// </summary>
    static partial void BuildOnline(Transform onlineScreen)
    {
        // The pop-ups listen to the server whatever screen is shown: they live on the canvas, not on this screen.
        Transform popups = Make("OnlinePopups", Canvas).transform;
        Chat chat = BuildChat(popups);

        #region Online screen
        Button openChat = TrButton("OpenChat", onlineScreen, "chat", chat.Open);
        Image badge = MakeImage("ChatNewBadge", openChat.transform);
        Label("ChatNewBadgeText", badge.transform, "new_messages");
        Add<OpenChatButton>(openChat.gameObject).m_newMessagesImage = badge;

        GameObject topObject = Make("TopPlayers", onlineScreen);
        TopPlayers top = Add<TopPlayers>(topObject);
        // TopPlayers.Awake hides its children; Open shows them (so the open button is outside it).
        TrButton("TopPlayersOpen", onlineScreen, "top_players", top.Open);
        Label("TopPlayersTitle", topObject.transform, "top_players");
        Set(top, "m_rowPrefab", ScoreRowPrefab());
        Set(top, "m_content", Make("TopPlayersRows", topObject.transform).transform);
        Set(top, "m_rowCount", 10);
        Set(top, "m_defaultColor", Color.white);
        Set(top, "m_playerColor", s_ownRow);
        // The server answers the top players' request with the countries too; they show with the players.
        GameObject countriesObject = Make("TopCountries", topObject.transform);
        TopCountries countries = Add<TopCountries>(countriesObject);
        Label("TopCountriesTitle", countriesObject.transform, "top_countries");
        Set(countries, "m_rowPrefab", CountryRowPrefab());
        Set(countries, "m_content", Make("TopCountriesRows", countriesObject.transform).transform);
        Set(countries, "m_rowCount", 5);
        Set(countries, "m_defaultColor", Color.white);
        TrButton("TopClose", topObject.transform, "close", top.Close);
        #endregion

        #region Pop-ups
        ChatNotificationListener mentions = Make<ChatNotificationListener>("ChatNotificationListener", popups);
        mentions.SenderColor = s_ownRow;

        BuildPlayerInfo(popups);
        BuildBanPlayer(popups);
        BuildLoginInput(popups);

        OnPlayerBan onBan = Make<OnPlayerBan>("OnPlayerBan", popups);
        onBan.m_content = Make("BanNotice", onBan.transform, false);
        onBan.m_text = MakeText("BanNoticeText", onBan.m_content.transform);
        Label("DeviceIdLabel", onBan.m_content.transform, "device_id");
        onBan.DeviceID = MakeTmp("DeviceId", onBan.m_content.transform);

        // Close hides the controller's own object, so its notice is a child of it.
        GameVersionController version = Make<GameVersionController>("GameVersion", popups);
        version.m_content = Make("UpdateNotice", version.transform, false);
        Label("UpdateText", version.m_content.transform, "update_required");
        TrButton("UpdateClose", version.m_content.transform, "close", version.Close);

        DailyBonus daily = Make<DailyBonus>("DailyBonus", popups);
        GameObject dailyPanel = Make("DailyBonusPanel", daily.transform, false);
        Set(daily, "m_content", dailyPanel);
        Label("DailyBonusTitle", dailyPanel.transform, "daily_bonus");
        Set(daily, "m_dayText", MakeText("DailyBonusDay", dailyPanel.transform));
        Set(daily, "m_bonusText", MakeText("DailyBonusText", dailyPanel.transform));
        TrButton("DailyBonusClose", dailyPanel.transform, "close", daily.Close);

        OfflineIncome offline = Make<OfflineIncome>("OfflineIncome", popups);
        GameObject offlinePanel = Make("OfflineIncomePanel", offline.transform, false);
        Set(offline, "m_content", offlinePanel);
        Label("OfflineIncomeTitle", offlinePanel.transform, "offline_income");
        Set(offline, "m_text", MakeText("OfflineIncomeText", offlinePanel.transform));
        TrButton("OfflineIncomeClose", offlinePanel.transform, "close", offline.Close);
        #endregion
    }

    #region Chat
    /// <summary>
    /// Chat listens while its object is active, so only its panel opens and closes; the channel list lives in the
    /// panel, so it asks the server for the channels each time the chat opens.
    /// </summary>
    private static Chat BuildChat(Transform parent)
    {
        GameObject chatObject = Make("Chat", parent);
        Add<AudioSource>(chatObject).playOnAwake = false;
        Chat chat = Add<Chat>(chatObject);
        GameObject panel = Make("ChatPanel", chatObject.transform, false);
        Label("ChatTitle", panel.transform, "chat");

        ChatChannelList channels = Make<ChatChannelList>("ChatChannels", panel.transform);
        ToggleGroup group = Add<ToggleGroup>(channels.gameObject);
        Set(channels, "m_togglePrefab", ChannelTogglePrefab(group));
        Set(channels, "m_parent", (RectTransform)channels.transform);

        Transform messages = Make("ChatMessages", panel.transform).transform;
        InputField input = MakeInput("ChatInput", panel.transform);
        Button send = TrButton("ChatSend", panel.transform, "send", chat.SendText);
        TrButton("ChatClose", panel.transform, "close", chat.Close);

        ChatMessageActions actions = Make<ChatMessageActions>("ChatMessageActions", panel.transform);
        GameObject actionsPanel = Make("ChatActionsPanel", actions.transform, false);
        Set(actions, "m_container", actionsPanel);
        Set(actions, "m_playerName", MakeTmp("ChatActionsPlayer", actionsPanel.transform));
        TrButton("ChatReply", actionsPanel.transform, "reply", actions.ReplyClick);
        TrButton("ChatProfile", actionsPanel.transform, "profile", actions.ProfileClick);
        Set(actions, "m_banButton", TrButton("ChatBan", actionsPanel.transform, "ban", actions.BanClick).gameObject);
        TrButton("ChatActionsClose", actionsPanel.transform, "close", actions.Close);

        Set(chat, "m_messagesContent", messages);
        Set(chat, "m_maxMessageCount", 20);
        Set(chat, "m_messagePrefab", MessageBubblePrefab());
        Set(chat, "m_textInput", input);
        Set(chat, "m_container", (RectTransform)panel.transform);
        // The canvas whose scale lifts the panel above the soft keyboard; the panel is its own canvas if the root has none.
        UnityEngine.Canvas canvas = Canvas.GetComponent<UnityEngine.Canvas>();
        Set(chat, "m_canvas", canvas != null ? canvas : Add<UnityEngine.Canvas>(panel));
        Set(chat, "m_sendTextButton", send);
        Set(chat, "m_chatMessageActions", actions);
        return chat;
    }

    /// <summary>A chat message: clicking it opens the message actions (MessageBubble listens to its Button).</summary>
    private static MessageBubble MessageBubblePrefab()
    {
        GameObject go = Make("MessageBubble", Prefabs);
        Image background = Add<Image>(go);
        Add<Button>(go).targetGraphic = background;
        MessageBubble bubble = Add<MessageBubble>(go);
        Add<TypedName>(go);
        bubble.background = background;
        bubble.border = MakeImage("Border", go.transform);
        bubble.playerName = MakeTmp("Name", go.transform);
        bubble.text = MakeTmp("Text", go.transform);
        bubble.time = MakeTmp("Time", go.transform);
        bubble.firstBorderColor = s_row1;
        bubble.secondBorderColor = s_row2;
        Set(bubble, "m_selfColor", new Color(0.2f, 0.3f, 0.8f));
        // Hidden until SetSex shows one.
        bubble.Alien = SexIcon("Alien", go.transform, "alien", false);
        bubble.Male = SexIcon("Male", go.transform, "male", false);
        bubble.Female = SexIcon("Female", go.transform, "female", false);
        return bubble;
    }

    /// <summary>A channel toggle of the chat's group: switching one on selects its channel.</summary>
    private static ChatChannelToggle ChannelTogglePrefab(ToggleGroup group)
    {
        GameObject go = Make("ChatChannelToggle", Prefabs);
        Toggle toggle = Add<Toggle>(go);
        toggle.group = group;
        ChatChannelToggle channel = Add<ChatChannelToggle>(go);
        Add<TypedName>(go);
        // The background label is the one under the toggle's mark; only the name on top is shown here.
        Set(channel, "m_backgroundText", MakeTmp("Background", go.transform, string.Empty, false));
        Set(channel, "m_text", MakeTmp("Label", go.transform));
        return channel;
    }
    #endregion

    #region Top lists
    private static OnlineScoreRow ScoreRowPrefab()
    {
        GameObject go = Make("OnlineScoreRow", Prefabs);
        OnlineScoreRow row = Add<OnlineScoreRow>(go);
        row.Number = MakeTmp("Number", go.transform);
        row.Nickname = MakeTmp("Nickname", go.transform);
        row.Country = MakeTmp("Country", go.transform);
        row.Day = MakeTmp("Day", go.transform);
        row.Money = MakeTmp("Money", go.transform);
        row.TotalScore = MakeTmp("TotalScore", go.transform);
        row.JobText = MakeTmp("Job", go.transform);
        row.OnlineImage = MakeImage("Online", go.transform);
        Label("OnlineText", row.OnlineImage.transform, "online");
        row.Alien = SexIcon("Alien", go.transform, "alien");
        row.Male = SexIcon("Male", go.transform, "male");
        row.Female = SexIcon("Female", go.transform, "female");
        return row;
    }

    private static OnlineScoreCountryRow CountryRowPrefab()
    {
        GameObject go = Make("OnlineScoreCountryRow", Prefabs);
        OnlineScoreCountryRow row = Add<OnlineScoreCountryRow>(go);
        row.Number = MakeTmp("Number", go.transform);
        row.Country = MakeTmp("Country", go.transform);
        row.Money = MakeTmp("Money", go.transform);
        row.TotalScore = MakeTmp("TotalScore", go.transform);
        return row;
    }

    /// <summary>A player's sex icon, with its word so the text screen shows which one is on.</summary>
    private static Image SexIcon(string name, Transform parent, string id, bool active = true)
    {
        Image icon = MakeImage(name, parent);
        icon.gameObject.SetActive(active);
        Label(name + "Text", icon.transform, id);
        return icon;
    }
    #endregion

    #region Profile, ban, nickname
    private static void BuildPlayerInfo(Transform parent)
    {
        PlayerInfoScreen info = Make<PlayerInfoScreen>("PlayerInfoScreen", parent);
        GameObject panel = Make("PlayerInfoPanel", info.transform, false);
        Set(info, "m_container", panel);
        Label("PlayerInfoTitle", panel.transform, "profile");
        Set(info, "m_playerName", MakeTmp("PlayerName", panel.transform));
        Set(info, "m_online", Label("PlayerOnline", panel.transform, "online").gameObject);
        Set(info, "m_country", MakeTmp("PlayerCountry", panel.transform));
        Set(info, "m_day", MakeTmp("PlayerDay", panel.transform));
        Set(info, "m_money", MakeTmp("PlayerMoney", panel.transform));
        Set(info, "m_totalScore", MakeTmp("PlayerTotalScore", panel.transform));
        Set(info, "m_jobName", MakeTmp("PlayerJob", panel.transform));
        Set(info, "m_lastLogin", MakeTmp("PlayerLastLogin", panel.transform));
        // Shown to players with privileges only.
        Set(info, "m_gold", MakeTmp("PlayerGold", panel.transform, string.Empty, false));
        Set(info, "m_playedTime", MakeTmp("PlayerPlayedTime", panel.transform, string.Empty, false));
        Set(info, "m_cheater", Label("PlayerCheater", panel.transform, "cheater", false));
        TrButton("PlayerInfoClose", panel.transform, "close", info.Close);
    }

    private static void BuildBanPlayer(Transform parent)
    {
        BanPlayerScreen ban = Make<BanPlayerScreen>("BanPlayerScreen", parent);
        GameObject panel = Make("BanPanel", ban.transform, false);
        Set(ban, "m_container", panel);
        Label("BanTitle", panel.transform, "ban");
        Set(ban, "m_name", MakeText("BanPlayerName", panel.transform));
        Label("BanReasonLabel", panel.transform, "ban_reason");
        Set(ban, "m_reasonInput", MakeInput("BanReason", panel.transform));
        TrButton("BanConfirm", panel.transform, "ban", ban.OnBanPlayerClick);
        TrButton("BanClose", panel.transform, "close", ban.Close);
    }

    /// <summary>
    /// LoginInput hides and shows its children; its one child is the form, so the "name taken" line inside keeps
    /// its own state.
    /// </summary>
    private static void BuildLoginInput(Transform parent)
    {
        LoginInput login = Make<LoginInput>("LoginInput", parent);
        Transform form = Make("LoginForm", login.transform).transform;
        Label("LoginTitle", form, "register");
        Label("NicknameLabel", form, "nickname");
        InputField nickname = MakeInput("NicknameInput", form);
        nickname.onValueChanged.AddListener(login.OnNicknameInputChanged);
        nickname.onEndEdit.AddListener(login.OnNicknameInputEnd);
        Set(login, "m_inputField", nickname);
        Set(login, "m_wrongNicknameText", Label("NicknameTaken", form, "nickname_taken"));

        Transform sexes = Make("Sex", form).transform;
        ToggleGroup group = Add<ToggleGroup>(sexes.gameObject);
        string[] names = { "SexAlien", "SexMale", "SexFemale" };
        string[] ids = { "alien", "male", "female" };
        for (int i = 0; i < names.Length; i++)
        {
            // The value each passes is the sex as a digit, as MessageBubble.SetSex and OnlineScoreRow count them.
            string value = i.ToString();
            Toggle toggle = MakeToggle(names[i], sexes, ids[i], i == 0);
            Tr(toggle.transform.Find("Text").GetComponent<Text>(), ids[i]);
            toggle.group = group;
            toggle.onValueChanged.AddListener(on => { if (on) login.OnSexToggleChanged(value); });
        }

        Set(login, "m_saveButton", TrButton("NicknameSave", form, "save", login.OnSaveButtonClick));
        TrButton("NicknameLater", form, "later", login.OnLaterButtonClick);
    }
    #endregion
}
