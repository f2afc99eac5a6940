// Replacement for the game server's protocol library: the kinds of message the game and the server exchange.
namespace LS3ServerLib
{
    /// <summary>
    /// Every message kind the game names. The number of a kind is its place in this list and goes
    /// on the wire, so both ends must be built from the same list.
    /// </summary>
    public enum MessageType
    {
        Login,
        LoginReponse,
        Register,
        GameVersion,
        ServerTime,
        CheckNickname,
        CheckNicknameResult,
        SetPlayerInfo,
        UpdatePlayerInfo,
        PlayerPropertyRequest,
        GET_TIME,
        TIME,
        ChatChannelInfo,
        ChatChannelsList,
        SendMessageInChat,
        MessageInChat,
        DeleteChatMessage,
        GET_TOP_PLAYERS,
        TOP_PLAYERS_JSON,
        TOP_CONTRIES_JSON,
        GET_PLAYER_RANK,
        PLAYER_RANK_JSON,
        GetCompletePlayerInfo,
        CompletePlayerInfo,
        AdminBanPlayer,
        Ban,
        InAppValidate,
        InAppPhising
    }
}
