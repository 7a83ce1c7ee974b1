/*
 * Declares a behavior lifecycle interface and the Status values Update returns.
 */
namespace XXEngine.AI
{
	public interface IBehavior
	{
		void OnInitialize();
		Status Update();
		void OnTerminate(Status status);
		void Release();
	}

	public enum Status
	{
		INVALID,
		SUSCCESS,
		RUNNING,
		FAILURE,
		ABORTED,
	}
}
