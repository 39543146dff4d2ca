/* Stand-in for the store plug-in that Unity links into an iOS build (the functions that IAP calls
   through DllImport("__Internal")). It answers the way the plug-in does, by UnitySendMessage to the
   object "IAP", method success or fail. It takes no payment: it answers unpaid, unless a test's own
   call to StoreSetPaid says otherwise. */
#include <stddef.h>

typedef void (*send_message)(const char *object_name, const char *method, const char *message);

static send_message unity_send_message;
static int paid;

void UnitySetSendMessage(send_message function) { unity_send_message = function; }

void StoreSetPaid(int value) { paid = value; }

static void answer(const char *product, const char *reason)
{
    if (unity_send_message == NULL) return;
    if (paid) unity_send_message("IAP", "success", product);
    else unity_send_message("IAP", "fail", reason);
}

void InitIAPManager(void) { }

void BuyProduct(const char *product) { answer(product, "payment not completed: the store stand-in takes no payment"); }

void RestoreProduct(void) { answer("", "nothing to restore: the store stand-in holds no purchase"); }
