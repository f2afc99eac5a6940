/*
 * The in-process game is logged in as admin, and each test connects a RawClient peer to the same
 * server under a unique name. A test opens the chat through the Online helpers, sends from the UI
 * or from the peer, then waits for MessageBubble objects found by message ID or text. Each finally
 * block closes the chat and settles, so the next test starts with the chat closed. The two
 * WordWrap tests call MessageBubble.WordWrap directly and use no game.
 */
using System.Linq;
using LS3ServerLib;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The chat: the in-process game is the admin; the other player is a bare client of the same server.</summary>
[Collection("Game")]
public class ChatTests
{
    private readonly GameFixture m_game;

    public ChatTests(GameFixture game)
    {
        m_game = game;
    }

    /// <summary>
    /// NewId makes each peer's name distinct on the shared server.
    /// </summary>
    private RawClient Peer(string prefix) => RawClient.Named(m_game.Server.Port, prefix + Online.NewId());

    [Fact]
    public void ChatSendsAndReceivesWithOwnMessagesInOwnColour()
    {
        m_game.Settle();
        Online.EnsureNamed(m_game);
        using RawClient peer = Peer("Pal");
        Online.OpenChat(m_game);
        try
        {
            string mine = "hello pal " + Online.NewId();
            m_game.Do("type ChatInput " + mine);
            m_game.Do("click ChatSend");
            // The peer waits for the chat message carrying the unique text and decodes its JSON as
            // a ChatMessage, whose PlayerName must be the admin's.
            ChatMessage got = JsonConvert.DeserializeObject<ChatMessage>(peer.WaitFor(MessageType.MessageInChat, m => m.DataAsString.Contains(mine)).DataAsString);
            Assert.Equal(Online.AdminName, got.PlayerName);
            // Sending empties the input field.
            Assert.Equal(string.Empty, GameObject.Find("ChatInput").GetComponent<InputField>().text);

            ChatMessage theirs = peer.Say("hello admin " + Online.NewId());
            // Messages arrive asynchronously, so WaitUntil polls until both bubbles exist.
            Assert.True(m_game.WaitUntil(() => Online.Bubble(m => m.ID == theirs.ID) != null && Online.Bubble(m => m.ID == got.ID) != null), "messages not shown");
            MessageBubble own = Online.Bubble(m => m.ID == got.ID);
            MessageBubble other = Online.Bubble(m => m.ID == theirs.ID);
            Assert.Contains(peer.Info.Name, other.playerName.text);
            // A bubble's text ends in "\r\n", as WordWrap ends every line with it.
            Assert.Equal(theirs.Text + "\r\n", other.text.text);
            Assert.Equal(ColorExt.HexToColor(theirs.ColorHEX), other.playerName.color);
            // Own and other messages differ in background colour.
            Assert.NotEqual(other.background.color, own.background.color);
        }
        finally
        {
            m_game.Do("click ChatClose");
            m_game.Settle();
        }
    }

    /// <summary>The admin sees the admins' channel too; each channel shows its own messages only.</summary>
    [Fact]
    public void ChannelsShowOnlyTheirOwnMessages()
    {
        m_game.Settle();
        Online.EnsureNamed(m_game);
        using RawClient peer = Peer("Chan");
        Online.OpenChat(m_game);
        try
        {
            ChatMessage open = peer.Say("in public " + Online.NewId());
            Assert.True(m_game.WaitUntil(() => Online.Bubble(m => m.ID == open.ID) != null), "public message not shown");
            // After switching to the admin channel, the short wait lets the bubble list rebuild
            // before the test checks that the public message is gone.
            m_game.Do("click ChannelAdmins");
            m_game.Wait(0.1f);
            Assert.Null(Online.Bubble(m => m.ID == open.ID));

            string secret = "admins only " + Online.NewId();
            m_game.Do("type ChatInput " + secret);
            m_game.Do("click ChatSend");
            Assert.True(m_game.WaitUntil(() => Online.Bubble(m => m.Text == secret) != null), "admin message not shown");
            m_game.Do("click ChannelPublic");
            m_game.Wait(0.1f);
            Assert.Null(Online.Bubble(m => m.Text == secret));
            // Back on the public channel, the public message shows again and the admin message
            // does not.
            Assert.NotNull(Online.Bubble(m => m.ID == open.ID));
        }
        finally
        {
            m_game.Do("click ChannelPublic");
            m_game.Do("click ChatClose");
            m_game.Settle();
        }
    }

    /// <summary>Listed words are masked letter for letter, whole words only, in any case; "suck*" takes every word it starts.</summary>
    [Fact]
    public void CensorMasksListedWordsAndPrefixEntries()
    {
        m_game.Settle();
        Online.EnsureNamed(m_game);
        using RawClient peer = Peer("Rude");
        Online.OpenChat(m_game);
        try
        {
            // Worked example: "Drat" becomes four stars; "SUCKERS" matches the "suck*" entry
            // despite its case and becomes seven; in "ass-hat" only "ass" is masked; "assassin" is
            // kept whole; "nitwit" becomes six stars.
            ChatMessage rude = peer.Say("Drat SUCKERS ass-hat assassin nitwit");
            Assert.True(m_game.WaitUntil(() => Online.Bubble(m => m.ID == rude.ID) != null), "message not shown");
            Assert.Equal("**** ******* ***-hat assassin ******\r\n", Online.Bubble(m => m.ID == rude.ID).text.text);
        }
        finally
        {
            m_game.Do("click ChatClose");
            m_game.Settle();
        }
    }

    [Fact]
    public void WordWrapSplitsLongWordsAndKeepsParagraphs()
    {
        // "abcdefgh" at width 5 splits mid-word into "abcde" and "fgh". A blank line between
        // paragraphs is kept. The spaces run in "one two   three" collapses, and "one two" (7
        // characters) fits in 8.
        Assert.Equal("abcde\r\nfgh\r\n", MessageBubble.WordWrap("abcdefgh", 5));
        Assert.Equal("ab\r\n\r\ncd\r\n", MessageBubble.WordWrap("ab\r\n\r\ncd", 5));
        Assert.Equal("one two\r\nthree\r\n", MessageBubble.WordWrap("one two   three", 8));
    }

    /// <summary>MessageBubble's own example: a line that fills the width exactly stays whole.</summary>
    [Fact]
    public void WordWrapKeepsALineThatFillsTheWidth()
    {
        // "ab cd" is exactly 5 characters, so it stays on one line and "ef" moves to the next.
        Assert.Equal("ab cd\r\nef\r\n", MessageBubble.WordWrap("ab cd ef", 5));
    }

    /// <summary>While the chat is closed a new message lights the badge, and one naming the player notifies it.</summary>
    [Fact]
    public void ClosedChatShowsBadgeAndMentionNotification()
    {
        m_game.Settle();
        Online.EnsureNamed(m_game);
        using RawClient peer = Peer("Hey");
        Online.OpenChat(m_game);
        m_game.Do("click ChatClose");
        Assert.Null(GameObject.Find("ChatNewBadge"));

        // The mention uses the admin's name in lower case, so the match ignores case. The
        // notification shows the text as "sender: message".
        string call = "@" + Online.AdminName.ToLower() + " are you there " + Online.NewId();
        peer.Say(call);
        Assert.True(m_game.WaitUntil(() => GameObject.Find("ChatNewBadge") != null), "no badge");
        Assert.True(m_game.WaitUntil(() => m_game.Look().Contains(peer.Info.Name + ": " + call), 2f), "no notification");

        // Opening the chat clears the badge.
        m_game.Do("click OpenChat");
        Assert.Null(GameObject.Find("ChatNewBadge"));
        m_game.Do("click ChatClose");
        m_game.Settle();
    }

    /// <summary>Another player's message offers reply, profile and (to an admin) ban; the own message offers nothing.</summary>
    [Fact]
    public void MessageActionsReplyToOthersOnly()
    {
        m_game.Settle();
        Online.EnsureNamed(m_game);
        using RawClient peer = Peer("Ask");
        Online.OpenChat(m_game);
        try
        {
            ChatMessage theirs = peer.Say("anyone? " + Online.NewId());
            string mine = "me " + Online.NewId();
            m_game.Do("type ChatInput " + mine);
            m_game.Do("click ChatSend");
            Assert.True(m_game.WaitUntil(() => Online.Bubble(m => m.ID == theirs.ID) != null && Online.Bubble(m => m.Text == mine) != null), "messages not shown");

            // Each bubble is clicked as "ChatMessage" plus its message ID. The admin's own message
            // opens no actions panel.
            m_game.Do("click ChatMessage" + Online.Bubble(m => m.Text == mine).Message.ID);
            Assert.Null(GameObject.Find("ChatActionsPanel"));

            m_game.Do("click ChatMessage" + theirs.ID);
            Assert.NotNull(GameObject.Find("ChatActionsPanel"));
            // The ban button appears because the game is an admin.
            Assert.NotNull(GameObject.Find("ChatBan"));
            Assert.Contains(peer.Info.Name, m_game.Look());
            m_game.Do("click ChatReply");
            m_game.Wait(0.1f);
            Assert.Null(GameObject.Find("ChatActionsPanel"));
            // Reply closes the panel and prefills the input with "@name, ".
            Assert.Equal("@" + peer.Info.Name + ", ", GameObject.Find("ChatInput").GetComponent<InputField>().text);
        }
        finally
        {
            m_game.Do("click ChatClose");
            m_game.Settle();
        }
    }

    /// <summary>Messages that arrive together (one read of the client's queue) all show, in order of arrival.</summary>
    [Fact]
    public void MessagesArrivingTogetherAllShow()
    {
        m_game.Settle();
        Online.EnsureNamed(m_game);
        using RawClient peer = Peer("Burst");
        Online.OpenChat(m_game);
        try
        {
            string id = Online.NewId();
            for (int i = 0; i < 3; i++)
                peer.Send(MessageType.SendMessageInChat, "{\"text\":\"burst " + i + " " + id + "\",\"channel\":1}");
            // Sleeping a second lets all three messages reach the game's client before it reads
            // its queue, so they arrive in one read.
            System.Threading.Thread.Sleep(1000);
            Assert.True(m_game.WaitUntil(() => Enumerable.Range(0, 3).All(i => Online.Bubble(m => m.Text == "burst " + i + " " + id) != null)), "a message is missing");
            var places = Enumerable.Range(0, 3).Select(i => Online.Bubble(m => m.Text == "burst " + i + " " + id).transform.GetSiblingIndex()).ToList();
            // Sibling indices in ascending order mean the bubbles sit in the order the messages
            // were sent.
            Assert.Equal(places.OrderBy(p => p), places);
        }
        finally
        {
            m_game.Do("click ChatClose");
            m_game.Settle();
        }
    }
}
