namespace XXEngine.Net
{
	/// <summary>
	/// A packet read from the server: its message id and its data.
	/// </summary>
	public class SReadPacket
	{
		public int id;
		public byte[] data;

		internal SReadPacket(int id, byte[] data)
		{
			this.id = id;
			this.data = data;
		}
	}
}
