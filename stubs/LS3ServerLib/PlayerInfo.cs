// Replacement for the game server's protocol library: the player's record as the game and the server exchange it (JSON via Newtonsoft.Json).
using System;

namespace LS3Server
{
    /// <summary>
    /// Sent by the server in LoginReponse, CompletePlayerInfo and the top lists; sent by the game in
    /// SetPlayerInfo and UpdatePlayerInfo. The JSON keys are the property names. Strings default to
    /// empty, so a fresh record can be shown before the server answers.
    /// </summary>
    public class PlayerInfo
    {
        /// <summary>The server's id of the player (the chat's PlayerID).</summary>
        public int ID { get; set; }
        /// <summary>The device id the player logs in with.</summary>
        public string Device { get; set; } = string.Empty;
        /// <summary>The nickname; empty until the player registers one.</summary>
        public string Name { get; set; } = string.Empty;
        /// <summary>0 alien, 1 male, 2 female.</summary>
        public int Sex { get; set; }
        public string Country { get; set; } = string.Empty;
        /// <summary>Above 0 for admins.</summary>
        public int Privileges { get; set; }

        // Progress, sent by the game.
        public int Day { get; set; }
        public long Money { get; set; }
        public float Gold { get; set; }
        public long TotalScore { get; set; }
        public string JobID { get; set; } = string.Empty;
        public int JobLevel { get; set; }
        public bool Cheat { get; set; }
        /// <summary>Seconds played.</summary>
        public int PlayedTime { get; set; }

        // Filled by the server.
        public bool Online { get; set; }
        /// <summary>UTC time of the last login.</summary>
        public DateTime LastLoginTime { get; set; }
    }
}
