using Knight.Framework.Net;

namespace Game.Net
{
    public enum UdpCommandID
    {
        Request_Heartbeat = 1,
        Response_Heartbeat = 2
    }

    /// <summary>
    /// Message carrying a single long, such as the server time in seconds.
    /// </summary>
    public class CommonN64 : INetMessage
    {
        public long Value;

        public void Serialize(byte[] rBuffer, int nSize, ref int nOffset)
        {
            NetworkMessageEncode.SerializeN64(Value, rBuffer, ref nOffset);
        }

        public void Deserialize(byte[] rBuffer, int nSize, ref int nOffset)
        {
            Value = NetworkMessageEncode.DeserializeN64(rBuffer, ref nOffset);
        }
    }
}
