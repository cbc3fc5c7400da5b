/*
 * Pairs a notification's root object with its current configuration data.
 */
using UnityEngine;


[System.Serializable]
public class NotificationControls 
{
    public GameObject root;
    public NotificationConfigurationData currentNotification;
}
