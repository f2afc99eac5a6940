/*
 * Logs two install facts at startup: a hash of the app's first signing certificate, and the
 * installer name. GetSignatureHash gets the current activity through UnityPlayer, then asks its
 * PackageManager for this package's info with the GET_SIGNATURES flag.
 */
using UnityEngine;

public class CheckAndroidSignature : MonoBehaviour {
	void Start() {
		Debug.Log(GetSignatureHash ());
		Debug.Log(Application.installerName);
	}


	public static int GetSignatureHash()
	{
		try
		{
			using (AndroidJavaClass actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject actInstance = actClass.GetStatic<AndroidJavaObject>("currentActivity"))
			using (AndroidJavaObject pManager = actInstance.Call<AndroidJavaObject>("getPackageManager"))
			{
				string packageName = actInstance.Call<string>("getPackageName");
				int signatureMatch =  pManager.GetStatic<int>("GET_SIGNATURES");

				using (AndroidJavaObject packageInfo = pManager.Call<AndroidJavaObject>("getPackageInfo", packageName, signatureMatch))
				{
					AndroidJavaObject[] signatures = packageInfo.Get<AndroidJavaObject[]>("signatures");
					if (signatures != null && signatures.Length > 0)
					{
						int hashCode =  signatures[0].Call<int>("hashCode");
						return hashCode;
					}
				}
			}
		}
		catch(System.Exception ex)
		{
			// A thrown exception and a package with no signatures both return 0, so a 0 result
			// cannot tell failure from a real hash.
			Debug.Log(ex);
			return 0;
		}
		return 0;
	}
}
