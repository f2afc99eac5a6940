/*
 * Holds one online player's profile in ObscuredInt and ObscuredString fields from the Anti-Cheat
 * Toolkit, which keep the values encrypted in memory.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class OnlinePlayer
{
    public ObscuredInt ID;
    public ObscuredString Name;
    public ObscuredString Country;
    public ObscuredInt Permission;
    public ObscuredInt Sex;
    public ObscuredInt PlayedTime;
    public ObscuredInt Money;
    public ObscuredInt TotalScore;
    public ObscuredInt Day;
    public ObscuredString RegistrationTime;
    public ObscuredString LastUpdateTime;
    public ObscuredString GameVersion;
}
