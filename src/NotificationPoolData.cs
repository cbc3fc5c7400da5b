/*
 * Holds the notification configurations used for exit-found and MacGuffin-available notices.
 */
using UnityEngine;

public class NotificationPoolData : MonoBehaviour {

    public NotificationConfigurationData exitFoundNotification;
    public NotificationConfigurationData macGuffinAvailableNotification;
}
