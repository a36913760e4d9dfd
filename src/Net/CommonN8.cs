/*
 * The same pattern for a single byte: NetworkMessageEncode's N8 routines write and read Value,
 * with nOffset passed by ref; nSize is not read.
 */
using Knight.Framework.Net;

namespace Game.Net
{
    public class CommonN8 : INetMessage
    {
        public byte Value;

        public void Serialize(byte[] rBuffer, int nSize, ref int nOffset)
        {
            NetworkMessageEncode.SerializeN8(Value, rBuffer, ref nOffset);
        }

        public void Deserialize(byte[] rBuffer, int nSize, ref int nOffset)
        {
            Value = NetworkMessageEncode.DeserializeN8(rBuffer, ref nOffset);
        }
    }
}
