/*
 * Offers three handlers, each writing one log line that names the chosen answer: yes, no or later.
 * ShowNotification has no statements.
 */
using UnityEngine;

public class NotificationExample : MonoBehaviour
{
    public Sprite icon;

    public void ShowNotification(string gameEvent)
    {
    }

    public void ExecuteYes()
    {
        GameLog.Info("execute yes");
    }

    public void ExecuteNo()
    {
        GameLog.Info("execute no");
    }

    public void ExecuteLater()
    {
        GameLog.Info("execute later");
    }
}
