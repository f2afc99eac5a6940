/*
 * Converts player gold into money at a fixed 500 money per gold; for example, exchanging 3 gold
 * subtracts 3 gold and adds 1500 money.
 */
using UnityEngine;

public class ExchangeGoldToMoney
{
    public static float ExchangeRate
    {
        get
        {
            return 500;
        }
    }

    public static bool IsEnoughGold(int count = 1)
    {
        State s = Player.Instance.GetPlayerState("gold");
        return s.Value >= count;
    }

    public static void ExchangeGold(int count = 1)
    {
        State s = Player.Instance.GetPlayerState("gold");
        // When there is not enough gold, it only logs and changes neither state.
        if (s.Value < count)
        {
            Debug.Log("Not enough gold");
            return;
        }
        s.Value -= count;
        State m = Player.Instance.GetPlayerState("money");
        m.Value += count * ExchangeRate;
    }
}
