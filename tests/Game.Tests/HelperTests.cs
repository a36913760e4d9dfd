/*
 * Calls the helper routines directly and checks their results: number formatting, vector parsing,
 * a message round trip through one shared byte buffer, and server list parsing from JSON.
 */
using Game;
using Game.Net;
using Knight.Core;
using Knight.Framework.Net;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class HelperTests
    {
        [Fact]
        public void ToCountStringShortensTenThousandsAndHundredMillions()
        {
            Assert.Equal("9999", LogicUtilTool.ToCountString(9999));
            // The expected text divides by ten thousand and keeps two decimals: 123456 / 10000 =
            // 12.3456, shown as 12.35. 250000000 / 100000000 = 2.5, shown as 2.50. Values below
            // ten thousand, like 9999, stay as they are.
            Assert.Equal("12.35万", LogicUtilTool.ToCountString(123456));
            Assert.Equal("2.50亿", LogicUtilTool.ToCountString(250000000));
        }

        [Fact]
        public void GetV3ByStringReadsTheFirstThreeNumbers()
        {
            // The string has four numbers, but only the first three become x, y and z. The
            // trailing 9 is ignored.
            Vector3 rPos = LogicUtilTool.GetV3ByString("[1,2.5,-3,9]");
            Assert.Equal((1f, 2.5f, -3f), (rPos.x, rPos.y, rPos.z));
        }

        [Fact]
        public void MessagesReadBackWhatTheyWrote()
        {
            byte[] rBuffer = new byte[16];
            // Starting at 1 leaves byte 0 unused. The asserted end of 11 means the three writes
            // take 10 bytes: one each for the bool and the 8-bit value, eight for the 64-bit
            // value.
            int nOffset = 1;
            new CommonBool { Value = true }.Serialize(rBuffer, rBuffer.Length, ref nOffset);
            new CommonN8 { Value = 200 }.Serialize(rBuffer, rBuffer.Length, ref nOffset);
            new CommonN64 { Value = -1234567890123L }.Serialize(rBuffer, rBuffer.Length, ref nOffset);
            Assert.Equal(11, nOffset);
            // Reads must start at the same offset and come in the same order as the writes, or
            // each value would be taken from the wrong bytes.
            nOffset = 1;
            var rBool = new CommonBool();
            var rN8 = new CommonN8();
            var rN64 = new CommonN64();
            rBool.Deserialize(rBuffer, rBuffer.Length, ref nOffset);
            rN8.Deserialize(rBuffer, rBuffer.Length, ref nOffset);
            rN64.Deserialize(rBuffer, rBuffer.Length, ref nOffset);
            Assert.Equal((true, (byte)200, -1234567890123L), (rBool.Value, rN8.Value, rN64.Value));
        }

        [Fact]
        public void ServerListReadsEachServer()
        {
            TSingleton<ServerList>.Instance.Initialize("[{\"ID\":1,\"Name\":\"One\",\"IP\":\"localhost\",\"Port\":9001},{\"ID\":2,\"Name\":\"Two\",\"IP\":\"localhost\",\"Port\":9002}]");
            var rServers = TSingleton<ServerList>.Instance.Servers;
            Assert.Equal(2, rServers.Count);
            // Index 1 is the second JSON entry, so the list keeps the array's order.
            Assert.Equal((2, "Two", "localhost", 9002), (rServers[1].ID, rServers[1].Name, rServers[1].IP, rServers[1].Port));
        }
    }
}
