/*
 * Logs the device in on connect and keeps the player record the server returns in a static field
 * that the static accessors read. Each connect sends a Login message with the device identifier,
 * and a LoginReponse message replaces the stored record. GetPlayerInfo overwrites that same record
 * with current device, day, money, gold, score, job, cheat flag and played time, and
 * UpdateAllPlayerInfoOnServer serializes it to the server. GetAllStates builds a separate JSON
 * snapshot of player and game-data states.
 */
using System;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using LS3Server;
using LS3ServerLib;

namespace LS3Client
{
    public class LoginController : MonoBehaviour
    {
        public static string GetName ()
        {
            // Requires OnEnable to have run once; before that the record is null.
            return m_serverPlayerInfo.Name;
        }

        public static int GetPrivilegies ()
        {
            return m_serverPlayerInfo.Privileges;
        }

        /// <summary>
        /// Static, so one record is shared by all instances and outlives them; each OnEnable
        /// replaces it with an empty PlayerInfo.
        /// </summary>
        static private PlayerInfo m_serverPlayerInfo { get; set; }

        /* MonoBehaviour */

        void OnEnable ()
        {
            Client.OnServerMessage += OnMessage;
            Client.OnConnectedEvent += OnConnected;
            m_serverPlayerInfo = new PlayerInfo ();
        }

        public void OnDisable ()
        {
            Client.OnServerMessage -= OnMessage;
            Client.OnConnectedEvent -= OnConnected;
        }

        /* Event listeners */

        public void OnConnected ()
        {
            // Runs on every OnConnectedEvent, so each reconnect logs in again with the same device
            // identifier.
            Client.Instance.SendServerMessage (new Message (MessageType.Login, SystemInfo.deviceUniqueIdentifier));
        }

        public void OnMessage (Message msg)
        {
            if (msg.Type == MessageType.LoginReponse) {
                // The response replaces the whole object, so fields filled earlier by
                // GetPlayerInfo are lost until it runs again.
                m_serverPlayerInfo = JsonConvert.DeserializeObject<PlayerInfo> (msg.DataAsString);
            }
        }

        /* Public methods */

        public static void UpdateAllPlayerInfoOnServer ()
        {
            // While offline nothing is sent or queued for later.
            if (!Client.Instance.Connected) {
                return;
            }

            try {
                var info = LoginController.GetPlayerInfo ();
                string data = JsonConvert.SerializeObject (info);
                Client.Instance.SendServerMessage (new Message (MessageType.UpdatePlayerInfo, data));
            } catch (Exception ex) {
                Debug.Log (ex);
            }
        }

        /// <summary>
        /// Returns keys player, items, activities, jobs, objectives and events. Player maps each
        /// state name to its value, and each other key holds one {id, states} object per entry of
        /// the matching GameData collection; an item with ID "x" and a state "count" of 3 becomes
        /// {"id":"x","states":{"count":3}}. Two states with the same name in one collection make
        /// the JObject constructor throw.
        /// </summary>
        public JObject GetAllStates ()
        {
            JProperty player = new JProperty ("player", new JObject (
                Player.Instance.States.Select (p => new JProperty (p.Value.Name, p.Value.Value))
            ));

            JProperty items = new JProperty ("items", new JArray (
                GameData.Items.Values.Select (p => new JObject (
                    new JProperty ("id", p.ID),
                    new JProperty ("states", new JObject (
                        p.States.Values.Select (s => new JProperty (s.Name, s.Value))
                    ))
                ))
            ));

            JProperty activities = new JProperty ("activities", new JArray (
                GameData.Activities.Values.Select (p => new JObject (
                    new JProperty ("id", p.ID),
                    new JProperty ("states", new JObject (
                        p.States.Values.Select (s => new JProperty (s.Name, s.Value))
                    ))
                ))
            ));

            JProperty jobs = new JProperty ("jobs", new JArray (
                GameData.Jobs.Values.Select (p => new JObject (
                    new JProperty ("id", p.ID),
                    new JProperty ("states", new JObject (
                        p.States.Values.Select (s => new JProperty (s.Name, s.Value))
                    ))
                ))
            ));

            JProperty objectives = new JProperty ("objectives", new JArray (
                GameData.Objectives.Values.Select (p => new JObject (
                    new JProperty ("id", p.ID),
                    new JProperty ("states", new JObject (
                        p.States.Values.Select (s => new JProperty (s.Name, s.Value))
                    ))
                ))
            ));

            JProperty events = new JProperty ("events", new JArray (
                GameData.Events.Values.Select (p => new JObject (
                    new JProperty ("id", p.ID),
                    new JProperty ("states", new JObject (
                        p.States.Values.Select (s => new JProperty (s.Name, s.Value))
                    ))
                ))
            ));

            return new JObject {
                player,
                items,
                activities,
                jobs,
                objectives,
                events
            };
        }

        public static PlayerInfo GetPlayerInfo ()
        {
            // Mutates and returns the shared static record itself, so a caller that changes it, as
            // the save button does with Name and Sex, changes the stored copy too.
            m_serverPlayerInfo.Device = SystemInfo.deviceUniqueIdentifier;
            m_serverPlayerInfo.Day = Player.Instance.Day;
            m_serverPlayerInfo.Money = System.Convert.ToInt64 (Player.Instance.GetPlayerState ("money").Value);
            m_serverPlayerInfo.Gold = Player.Instance.GetPlayerState ("gold").Value;
            m_serverPlayerInfo.TotalScore = System.Convert.ToInt64 (Player.Instance.GetPlayerState ("total_score").Value);
            // Without a current job the ID is empty and the level is 0.
            m_serverPlayerInfo.JobID = Player.Instance.CurrentJob != null ? Player.Instance.CurrentJob.ID : string.Empty;
            m_serverPlayerInfo.JobLevel = Player.Instance.CurrentJob != null ? Player.Instance.CurrentJob.Level () : 0;
            // True when either stored pref is non-zero; prefs that were never set default to 0 and
            // count as false.
            m_serverPlayerInfo.Cheat = Convert.ToBoolean (ObscuredPrefs.GetInt ("cheat_detected", 0)) || Convert.ToBoolean (ObscuredPrefs.GetInt ("FalseInAppDetected", 0));
            m_serverPlayerInfo.PlayedTime = ObscuredPrefs.GetInt ("played_time", 0);
            return m_serverPlayerInfo;
        }
    }
}
