using System.Collections.Generic;
using System.IO;

namespace NotificationSamples
{
	/// <summary>
	/// The default serializer for pending notifications.
	/// 
	/// The code is not sanitized, this is just an example.
	/// </summary>
	public class DefaultSerializer : IPendingNotificationsSerializer
	{
		// The version we write to the file, so if you update anything doesn't break things.
		private const byte Version = 0x0;
		private readonly string filename;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="filename">Filename of the file to use to serialize.</param>
		public DefaultSerializer(string filename)
		{
			this.filename = filename;
		}

		/// <summary>
		/// Serializes the list of pending notifications
		/// </summary>
		/// <param name="notifications">Notifications.</param>
		public void Serialize(IList<PendingNotification> notifications)
		{
			// FileMode.Create truncates, so every call replaces the whole saved list.
			using (FileStream fileStream = new FileStream(this.filename, FileMode.Create))
			using (BinaryWriter writer = new BinaryWriter(fileStream))
			{
				// Layout: version byte, Int32 count, then per item an Id flag and Id, four
				// strings, a badge flag and badge, and delivery ticks. Deserialize must read in
				// this exact order.
				writer.Write(Version);
				writer.Write(notifications.Count);

				foreach (PendingNotification pendingNotification in notifications)
				{
					IGameNotification notification = pendingNotification.Notification;

					writer.Write(notification.Id.HasValue);

					if (notification.Id.HasValue)
					{
						writer.Write(notification.Id.Value);
					}

					// Null strings are stored as empty, so they reload as "" rather than null.
					writer.Write(notification.Title ?? "");
					writer.Write(notification.Body ?? "");
					writer.Write(notification.Subtitle ?? "");
					writer.Write(notification.Group ?? "");

					writer.Write(notification.BadgeNumber.HasValue);

					if (notification.BadgeNumber.HasValue)
					{
						writer.Write(notification.BadgeNumber.Value);
					}

					// DeliveryTime must be set; reading Value on an empty nullable throws.
					writer.Write(notification.DeliveryTime.Value.Ticks);
				}
			}
		}

		/// <summary>
		/// Deserializes the list of pending notifications from the storage.
		/// </summary>
		/// <param name="platform">Platform.</param>
		public IList<IGameNotification> Deserialize(IGameNotificationsPlatform platform)
		{
			if (!File.Exists(filename))
			{
				// A missing file yields null, not an empty list.
				return null;
			}

			using (FileStream fileStream = new FileStream(filename, FileMode.Open))
			using (BinaryReader reader = new BinaryReader(fileStream))
			{
				// Version byte is read and discarded.
				reader.ReadByte();
				int count = reader.ReadInt32();
				List<IGameNotification> notifications = new List<IGameNotification>(count);

				for (int i = 0; i < count; ++i)
				{
					IGameNotification notification = platform.CreateNotification();

					if (reader.ReadBoolean())
					{
						notification.Id = reader.ReadInt32();
					}

					notification.Title = reader.ReadString();
					notification.Body = reader.ReadString();
					notification.Subtitle = reader.ReadString();
					notification.Group = reader.ReadString();

					if (reader.ReadBoolean())
					{
						notification.BadgeNumber = reader.ReadInt32();
					}

					// Ticks are reloaded as Local time whatever kind was saved.
					notification.DeliveryTime = new System.DateTime(reader.ReadInt64(), System.DateTimeKind.Local);

					notifications.Add(notification);
				}

				return notifications;
			}
		}
	}
}
