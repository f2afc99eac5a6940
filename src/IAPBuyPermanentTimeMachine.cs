/*
 * Destroys its object once the permanent time machine is owned: at Start when the stored obscured
 * flag is set, or when the matching product's purchase completes.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPBuyPermanentTimeMachine : MonoBehaviour
{
    public void Start()
    {
        if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("permanent_time_machine", false))
        {
            Destroy(gameObject);
        }
    }
    public void OnPurchaseComplete(Product p)
    {
        if (p.definition.id == "com.belsara.life3.time_machine")
        {
            Destroy(gameObject);
        }
    }
}
