// Stand-in for the Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes): obscured types that keep their values
// plain, and ObscuredPrefs kept on UnityEngine.PlayerPrefs under the same keys (bools as ints). No obfuscation.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>, IFormattable
    {
        private int m_value;

        private ObscuredInt(int value)
        {
            m_value = value;
        }

        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt value) => value.m_value;

        public static ObscuredInt operator ++(ObscuredInt value) => new ObscuredInt(value.m_value + 1);
        public static ObscuredInt operator --(ObscuredInt value) => new ObscuredInt(value.m_value - 1);

        public bool Equals(ObscuredInt other) => m_value == other.m_value;
        public override bool Equals(object obj) => obj is ObscuredInt other && Equals(other);
        public override int GetHashCode() => m_value.GetHashCode();
        public override string ToString() => m_value.ToString();
        public string ToString(string format, IFormatProvider provider) => m_value.ToString(format, provider);
    }

    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>, IFormattable
    {
        private float m_value;

        private ObscuredFloat(float value)
        {
            m_value = value;
        }

        public static implicit operator ObscuredFloat(float value) => new ObscuredFloat(value);
        public static implicit operator float(ObscuredFloat value) => value.m_value;

        public bool Equals(ObscuredFloat other) => m_value.Equals(other.m_value);
        public override bool Equals(object obj) => obj is ObscuredFloat other && Equals(other);
        public override int GetHashCode() => m_value.GetHashCode();
        public override string ToString() => m_value.ToString();
        public string ToString(string format, IFormatProvider provider) => m_value.ToString(format, provider);
    }

    [Serializable]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        private bool m_value;

        private ObscuredBool(bool value)
        {
            m_value = value;
        }

        public static implicit operator ObscuredBool(bool value) => new ObscuredBool(value);
        public static implicit operator bool(ObscuredBool value) => value.m_value;

        public bool Equals(ObscuredBool other) => m_value == other.m_value;
        public override bool Equals(object obj) => obj is ObscuredBool other && Equals(other);
        public override int GetHashCode() => m_value.GetHashCode();
        public override string ToString() => m_value.ToString();
    }

    [Serializable]
    public sealed class ObscuredString : IEquatable<ObscuredString>
    {
        private string m_value;

        private ObscuredString(string value)
        {
            m_value = value;
        }

        public static implicit operator ObscuredString(string value) => value == null ? null : new ObscuredString(value);
        public static implicit operator string(ObscuredString value) => value?.m_value;

        public bool Equals(ObscuredString other) => other != null && m_value == other.m_value;
        public override bool Equals(object obj) => obj is ObscuredString other && Equals(other);
        public override int GetHashCode() => m_value.GetHashCode();
        public override string ToString() => m_value;
    }

    /// <summary>
    /// Prefs under the same keys as PlayerPrefs; written to disk whenever PlayerPrefs is.
    /// </summary>
    public static class ObscuredPrefs
    {
        public static int GetInt(string key, int defaultValue = 0) => PlayerPrefs.GetInt(key, defaultValue);
        public static void SetInt(string key, int value) => PlayerPrefs.SetInt(key, value);

        public static float GetFloat(string key, float defaultValue = 0f) => PlayerPrefs.GetFloat(key, defaultValue);
        public static void SetFloat(string key, float value) => PlayerPrefs.SetFloat(key, value);

        public static bool GetBool(string key, bool defaultValue = false) => PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        public static void SetBool(string key, bool value) => PlayerPrefs.SetInt(key, value ? 1 : 0);

        public static string GetString(string key, string defaultValue = "") => PlayerPrefs.GetString(key, defaultValue);
        public static void SetString(string key, string value) => PlayerPrefs.SetString(key, value);
    }
}
