/*
 * Holds the server list parsed from a JSON text. Servers stays null until Initialize runs and is
 * replaced by a new list on each call.
 */
namespace Game
{
    using Knight.Core;
    using System.Collections.Generic;

    public class ServerData
    {
        public int ID;
        public string Name;
        public string IP;
        public int Port;
    }

    /// <summary>
    /// 服务器列表
    /// </summary>
    public class ServerList : TSingleton<ServerList>
    {
        public List<ServerData> Servers;
        
        private ServerList()
        {
        }

        /// <summary>
        /// 解析http请求的数据
        /// </summary>
        /// <param name="rServerText"></param>
        public void Initialize(string rServerText)
        {
            var rJsonNode = Knight.Core.WindJson.JsonParser.Parse(rServerText);          
            Servers = rJsonNode.ToList<ServerData>(); 

        }
    }
}
