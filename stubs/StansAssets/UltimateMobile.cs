// Stands in for Stan's Assets' Ultimate Mobile: game services, local notifications, ads init and in-app billing.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UM_GameServiceManager : SA_Singleton<UM_GameServiceManager>
{
    // Host side: every request, one line each.
    public readonly List<string> Requests = new List<string>();

    public void Connect()
    {
        Ask("Connect");
    }

    public void ShowLeaderBoardUI(string id)
    {
        Ask("ShowLeaderBoardUI " + id);
    }

    public void ShowAchievementsUI()
    {
        Ask("ShowAchievementsUI");
    }

    public void SubmitScore(string LeaderboardId, long score)
    {
        Ask("SubmitScore " + LeaderboardId + " " + score);
    }

    public void UnlockAchievement(string id)
    {
        Ask("UnlockAchievement " + id);
    }

    void Ask(string request)
    {
        Requests.Add(request);
        Debug.Log("Game services: " + request);
    }
}

public class UM_NotificationController : SA_Singleton<UM_NotificationController>
{
    int lastId;

    // Host side: the notifications scheduled and not cancelled.
    public readonly List<(int id, string title, string message, int seconds)> Scheduled = new List<(int, string, string, int)>();

    public int ScheduleLocalNotification(string title, string message, int seconds)
    {
        lastId++;
        Scheduled.Add((lastId, title, message, seconds));
        return lastId;
    }

    public void CancelAllLocalNotifications()
    {
        Scheduled.Clear();
    }
}

public static class UM_AdManager
{
    public static void Init()
    {
    }
}

public class UM_InAppProduct
{
    internal UM_InAppProduct(string id, string price)
    {
        this.id = id;
        LocalizedPrice = price;
    }

    public string id { get; private set; }
    public string LocalizedPrice { get; private set; }
}

public class UM_PurchaseResult
{
    public bool isSuccess;
    public UM_InAppProduct product;
}

public class UM_InAppPurchaseManager : SA_Singleton<UM_InAppPurchaseManager>
{
    // The store's gem packs gem_1..gem_6.
    static readonly string[] Prices = { "$0.99", "$2.99", "$4.99", "$9.99", "$24.99", "$49.99" };

    // Test side: billing answers paid only when a test sets this.
    public static bool AnswerPaid;

    public static event Action<UM_PurchaseResult> OnPurchaseFlowFinishedAction;

    static UM_InAppPurchaseManager()
    {
        Engine.Resetting += () =>
        {
            AnswerPaid = false;
            OnPurchaseFlowFinishedAction = null;
        };
    }

    public UM_InAppProduct GetProductById(string id)
    {
        for (int i = 0; i < Prices.Length; i++)
            if (id == "gem_" + (i + 1)) return new UM_InAppProduct(id, Prices[i]);
        return null;
    }

    // The purchase flow ends on the next frame: unpaid unless AnswerPaid.
    public void Purchase(string productId)
    {
        UM_InAppProduct product = GetProductById(productId);
        Engine.Later(() => OnPurchaseFlowFinishedAction?.Invoke(
            new UM_PurchaseResult { isSuccess = AnswerPaid && product != null, product = product }));
    }
}
