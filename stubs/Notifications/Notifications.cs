// Stand-in for the Unity Mobile Notifications sample (NotificationSamples): the interfaces the game's copied sample files use.
using System;
using System.Collections.Generic;

namespace NotificationSamples
{
    public interface IGameNotification
    {
        int? Id { get; set; }
        string Title { get; set; }
        string Body { get; set; }
        string Subtitle { get; set; }
        string Group { get; set; }
        int? BadgeNumber { get; set; }
        DateTime? DeliveryTime { get; set; }
    }

    public interface IGameNotificationsPlatform
    {
        IGameNotification CreateNotification();
    }

    public interface IPendingNotificationsSerializer
    {
        void Serialize(IList<PendingNotification> notifications);
        IList<IGameNotification> Deserialize(IGameNotificationsPlatform platform);
    }
}
