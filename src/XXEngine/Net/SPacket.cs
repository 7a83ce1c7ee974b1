namespace XXEngine.Net
{
	/// <summary>
	/// A packet to send to the server: its message id and its data.
	/// </summary>
	public class SPacket
	{
		public int id;
		public byte[] data;
	}
}
