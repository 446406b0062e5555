/*
 * Reads every Server node of Data/ServerList.xml once, in the constructor, and serves two
 * read-only lookups through indexers: a position numbered from 1 gives the node's Id, and a Name
 * element's Key attribute gives that Name's text.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace SyteRio
{
    // 서버 코드 데이터
    public class ServerCore
    {
        // 서버 코드 데이터
        private Dictionary<Int16, Int16> _serverCodeData = null;
        // 서버  이름 데이터
        private Dictionary<string, string> _serverNameData = null;

        public ServerCore()
        {
            _serverCodeData = new Dictionary<Int16, Int16>();
            _serverNameData = new Dictionary<string, string>();

            // Load
            XmlDocument doc = new XmlDocument();
            doc.Load("Data/ServerList.xml");

            XmlNodeList list = doc.SelectNodes("//Server");

            Int16 count = 0;
            foreach (XmlNode node in list)
            {
                // Incrementing before Add numbers the first node 1, so index 0 never exists.
                ++count;
                _serverCodeData.Add(count, Convert.ToInt16(node["Id"].InnerText));
                // A repeated Key makes Add throw and the constructor fails.
                _serverNameData.Add(node["Name"].Attributes["Key"].InnerText,
                    node["Name"].InnerText);
            }
        }

        // Index로 ID 가져오기
        public Int16 this[Int16 index]
        {
            get
            {
                // An absent index throws KeyNotFoundException.
                return _serverCodeData[index];
            }
        }

        // Index로 이름 가져오기
        public string this[string index]
        {
            get
            {
                return _serverNameData[index];
            }
        }
    }
}
