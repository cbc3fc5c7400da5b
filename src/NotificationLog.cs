using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Queue of in-game notifications. The first one is displayed for its timeShown seconds of game
/// time (counted down in its timeLeft by Update), then hidden and replaced by the next one.
/// </summary>
public class NotificationLog
{
	protected Queue<NotificationConfigurationData> notifications = new Queue<NotificationConfigurationData>();

	public bool IsDisplayingNotification { get { return notifications.Count > 0; } }

	public NotificationConfigurationData DisplayedNotification
	{
		get { return IsDisplayingNotification ? notifications.Peek() : null; }
	}

	public void AppendNotification(NotificationConfigurationData notification)
	{
		notifications.Enqueue(notification);
		if (notifications.Count == 1)
		{
			Display(notification);
		}
	}

	/// <summary>
	/// Called every frame while a notification is displayed.
	/// </summary>
	public void Update()
	{
		if (!IsDisplayingNotification)
		{
			return;
		}

		NotificationConfigurationData notification = notifications.Peek();
		notification.timeLeft -= Time.deltaTime;
		if (notification.timeLeft <= 0f)
		{
			SetVisible(notifications.Dequeue(), false);
			if (IsDisplayingNotification)
			{
				Display(notifications.Peek());
			}
		}
	}

	public void ClearAllNotifications()
	{
		if (IsDisplayingNotification)
		{
			SetVisible(notifications.Peek(), false);
		}
		notifications.Clear();
	}

	protected void Display(NotificationConfigurationData notification)
	{
		notification.timeLeft = notification.timeShown;
		SetVisible(notification, true);
	}

	protected void SetVisible(NotificationConfigurationData notification, bool visible)
	{
		(notification.notificationObject != null ? notification.notificationObject : notification.gameObject).SetActive(visible);
	}
}
