namespace XXEngine
{
	/// <summary>
	/// The engine's single event control; scripts reach it through Instance.
	/// </summary>
	public class EventControl
	{
		public static EventControl Instance = new EventControl();

		EventControl()
		{
		}
	}
}
