// Stand-in for the Knight framework's network layer (Knight.Framework.Net), and for the game's server behind
// it (a game server: a plain stand-in that answers the heartbeat). Messages are encoded into byte buffers,
// handed to the server stand-in, and its answers passed to the [MessageHandler] methods that name their id.
using System;
using System.Collections.Generic;
using System.Reflection;
using Knight.Core;
using UnityEngine;

namespace Knight.Framework.Net
{
    public interface INetMessage
    {
        void Serialize(byte[] rBuffer, int nSize, ref int nOffset);
        void Deserialize(byte[] rBuffer, int nSize, ref int nOffset);
    }

    public static class NetworkMessageEncode
    {
        public static void SerializeBOOL(bool bValue, byte[] rBuffer, ref int nOffset)
        {
            rBuffer[nOffset++] = (byte)(bValue ? 1 : 0);
        }

        public static bool DeserializeBOOL(byte[] rBuffer, ref int nOffset)
        {
            return rBuffer[nOffset++] != 0;
        }

        public static void SerializeN8(byte nValue, byte[] rBuffer, ref int nOffset)
        {
            rBuffer[nOffset++] = nValue;
        }

        public static byte DeserializeN8(byte[] rBuffer, ref int nOffset)
        {
            return rBuffer[nOffset++];
        }

        public static void SerializeN64(long nValue, byte[] rBuffer, ref int nOffset)
        {
            for (int i = 0; i < 8; i++)
            {
                rBuffer[nOffset++] = (byte)(nValue >> (8 * i));
            }
        }

        public static long DeserializeN64(byte[] rBuffer, ref int nOffset)
        {
            long nValue = 0;
            for (int i = 0; i < 8; i++)
            {
                nValue |= (long)rBuffer[nOffset++] << (8 * i);
            }
            return nValue;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class MessageHandlerAttribute : Attribute
    {
        public int ID;
        public string MessageType;

        public MessageHandlerAttribute(int nID, string rMessageType)
        {
            ID = nID;
            MessageType = rMessageType;
        }
    }

    public class GameNetwork : TSingleton<GameNetwork>
    {
        private readonly Dict<int, List<(object, MethodInfo, Type)>> mHandlers = new Dict<int, List<(object, MethodInfo, Type)>>();

        private GameNetwork()
        {
        }

        internal void Register(object rTarget)
        {
            foreach (var rMethod in rTarget.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var rAttr = rMethod.GetCustomAttribute<MessageHandlerAttribute>();
                if (rAttr == null) continue;
                if (!mHandlers.ContainsKey(rAttr.ID)) mHandlers.Add(rAttr.ID, new List<(object, MethodInfo, Type)>());
                mHandlers[rAttr.ID].Add((rTarget, rMethod, TypeFinder.Find(rAttr.MessageType)));
            }
        }

        /// <summary>
        /// Serializes the message and hands it to the server; each answer is read into the type that its
        /// handler names and passed in as the handler's one argument.
        /// </summary>
        public void Send(ushort nCommandID, INetMessage rMessage)
        {
            byte[] rBuffer = new byte[1024];
            int nSize = 0;
            rMessage.Serialize(rBuffer, rBuffer.Length, ref nSize);
            foreach (var (nAnswerID, rAnswer) in GameServer.Receive(nCommandID, rBuffer, nSize))
            {
                if (!mHandlers.ContainsKey(nAnswerID)) continue;
                foreach (var (rTarget, rMethod, rType) in mHandlers[nAnswerID])
                {
                    var rAnswerMessage = (INetMessage)Activator.CreateInstance(rType);
                    int nOffset = 0;
                    rAnswerMessage.Deserialize(rAnswer, rAnswer.Length, ref nOffset);
                    object rArg = Activator.CreateInstance(rMethod.GetParameters()[0].ParameterType, new object[] { new object[] { rAnswerMessage } });
                    rMethod.Invoke(rTarget, new[] { rArg });
                }
            }
        }
    }

    /// <summary>
    /// The game server stand-in: answers a heartbeat request (1) with a heartbeat response (2) that holds its
    /// clock's time in Unix seconds (N64).
    /// </summary>
    internal static class GameServer
    {
        private const int kRequestHeartbeat = 1;
        private const int kResponseHeartbeat = 2;

        public static List<(int, byte[])> Receive(int nCommandID, byte[] rBuffer, int nSize)
        {
            var rAnswers = new List<(int, byte[])>();
            if (nCommandID == kRequestHeartbeat)
            {
                byte[] rAnswer = new byte[8];
                int nOffset = 0;
                NetworkMessageEncode.SerializeN64(DateTimeOffset.UtcNow.ToUnixTimeSeconds(), rAnswer, ref nOffset);
                rAnswers.Add((kResponseHeartbeat, rAnswer));
            }
            return rAnswers;
        }
    }
}
