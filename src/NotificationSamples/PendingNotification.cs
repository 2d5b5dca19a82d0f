using System;

namespace NotificationSamples
{
	/// <summary>
	/// Pairs a notification with its reschedule flag. The notification cannot be null or replaced
	/// after construction.
	/// </summary>
	public class PendingNotification
	{
		/// <summary>
		/// If it's a repeating notification, whether it's been rescheduled.
		/// </summary>
		public bool Reschedule;

		/// <summary>
		/// The notification.
		/// </summary>
		public readonly IGameNotification Notification;

		/// <summary>
		/// Initializes a new instance of the <see cref="NotificationSamples.PendingNotification"/> class.
		/// </summary>
		/// <param name="notification">Notification.</param>
		public PendingNotification(IGameNotification notification)
		{
			this.Notification = notification ?? throw new ArgumentNullException("notification");
		}
	}
}
