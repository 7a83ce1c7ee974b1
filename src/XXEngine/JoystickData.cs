namespace XXEngine
{
	/// <summary>
	/// One reading of the on-screen joystick: its direction and how far it is pushed.
	/// </summary>
	public class JoystickData
	{
		public float radians;
		public float angle;
		public float angle360;
		public float power;
		public float x;
		public float y;
	}
}
