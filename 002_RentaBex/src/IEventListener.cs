/// <summary>Receives the notifications it registered for with NotificationCenter.AddListener.</summary>
public interface IEventListener
{
	void Notify(Notification n, object data);
}
