/*
 * Bridges in-app purchases to native iOS functions linked into the app. A purchase or restore
 * stores the caller's handler in one static field and calls the native side. The result arrives
 * through success or fail, which call that handler with true and no message, or with false and the
 * message. Only the latest handler is kept, so overlapping requests share it.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

public class IAP : MonoBehaviour
{

    private static System.Action<bool, string> _purchaseCompletionAction = null;
    private static bool IsInit = false;

    /// <summary>
    /// __Internal binds these to functions compiled into the iOS app itself.
    /// </summary>
    [DllImport ("__Internal")]
    private static extern void InitIAPManager();

    [DllImport("__Internal")]
    private static extern void BuyProduct(string s);

    [DllImport("__Internal")]
    private static extern void RestoreProduct();
    /// <summary>
    /// 初始化内购
    /// </summary>
    public static void Init()
    {
        if (!IsInit)
        {
            Debug.Log("InitIAPManager");
            IsInit = true;
            // The native manager starts only on iPhone, but IsInit is set on every platform, so
            // later calls do nothing.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                InitIAPManager();
            }
        }
    }

    public static void purchaseConsumableProduct(string productId, System.Action<bool, string> completionHandler)
    {
        _purchaseCompletionAction = completionHandler;
        BuyProduct(productId);
    }

    public static void restoreProduct(System.Action<bool, string> completionHandler)
    {
        _purchaseCompletionAction = completionHandler;
        RestoreProduct();
    }

    void success(string s)
    {
        // The handler must have been stored by a purchase or restore call before this runs; the
        // string argument is ignored here.
        _purchaseCompletionAction(true, null);
    }

    void fail(string s)
    {
        _purchaseCompletionAction(false, s);
    }
}
