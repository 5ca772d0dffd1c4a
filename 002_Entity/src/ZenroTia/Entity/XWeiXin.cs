/*
 * Stores and reads message records through the WeiXin entity. It queries by group or by user in
 * descending order of id or creation time, and derives a group number shared by both directions of
 * a conversation.
 */
using System.Collections.Generic;

namespace ZenroTia.Entity
{
    public static class XWeiXin
    {
        public static void  Initialize()
        {
            
        }
        public static WeiXin Entity = new WeiXin();
        private static List<WeiXinInfo> Items = new List<WeiXinInfo>();
        public static void Append(WeiXinInfo msg)
        {
            Entity.Insert(msg); 
        }
        public static List<WeiXinInfo> QueryGroup(int group)
        {
            string sqlcheck = "WHERE IDGROUP=" + group;
            string order = "ORDER BY ID DESC";
            return Entity.Query(sqlcheck, order);
        }
        public static List<WeiXinInfo> QueryUser(int user)
        {
            string sqlcheck = "WHERE IDLISTENER="+user+" OR IDSAYER="+user;
            string order = "ORDER BY DCREATE DESC";
            return Entity.Query(sqlcheck, order);
        }
        /// <summary>
        /// Order-independent: sayer 100000012 and listener 100000005 give "0005"+"0012", parsed as
        /// 50012, whichever argument comes first.
        /// </summary>
        public static int Group(int sayer,int listener)
        {
            int a = sayer < listener ? sayer : listener;
            int b = sayer > listener ? sayer : listener;
            string g = string.Format("{0:D4}{1:D4}", a - 100000000, b - 100000000);
            return int.Parse(g);
        }
    }
}
