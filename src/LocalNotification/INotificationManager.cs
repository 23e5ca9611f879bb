/*
 * Declares scheduling a titled notification after a delay and cancelling every pending one.
 */
namespace LocalNotification {
	internal interface INotificationManager {
		void SetNotification(string body, int delay, string title);
		void CancelAllNotification();
	}
}
