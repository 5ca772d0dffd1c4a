/*
 * Keeps an in-memory list of messages beside the database table behind Messages. Initialize loads
 * the messages created in the last seven days. Append and Remove change the table and then the
 * list, while Query answers from the list alone, so it sees only messages loaded at start-up or
 * added since. The CodeOf methods turn a kind tag and two ids into a checksum.
 */
using System;
using System.Collections.Generic;

namespace ZenroTia.Entity
{
    public static class XMessage
    {
        public static void Initialize()
        {

            string sqlcheck = "WHERE DCREATE>'" + DateTime.Now.AddDays(-7).ToString(Common.F1) + "'";
            string order = "ORDER BY ID DESC";
            lock (ItemsLock) { Items = Entity.Query(sqlcheck, order); }
        }
        public static Messages Entity = new Messages();
        private static List<MessageInfo> Items = new List<MessageInfo>();
        // Requests share Items: it is changed and read under this lock.
        private static readonly object ItemsLock = new object();
        public static void Append(MessageInfo msg)
        {
            if (Entity.Insert(msg)) { lock (ItemsLock) { Items.Add(msg); } }   // one the database refuses stays out of the cache
        }
        public static void Remove(int user, int code)
        {
            Entity.Delete(user, code);
            lock (ItemsLock)
            {
                // Removing an item shifts the later items down one place, so i-- makes the loop
                // check the same index again.
                for (int i = 0; i < Items.Count; i++)
                {
                    MessageInfo a = Items[i]; if (a.idUser == user && a.iCheckcode == code)
                    { Items.Remove(a); i--; }
                }
            }
        }
        public static List<MessageInfo> Query(int user)
        {
            List<MessageInfo> his = new List<MessageInfo>();
            lock (ItemsLock)
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    MessageInfo a = Items[i]; if (a.idUser == user) { his.Add(a); }
                }
            }
            // Comparing b with a sorts the newest dCreate first.
            his.Sort(delegate(MessageInfo a, MessageInfo b)
            {
                return Comparer<DateTime>.Default.Compare(b.dCreate, a.dCreate);
            }
            );
            return his;
        }
        public static int CodeOfDiscuss(int blog, int user)
        {
            // Each kind uses its own tag and separator, so the same pair of ids gives different
            // keys, e.g. "DIZ12.34" here for blog 12 and user 34.
            return Checksum.Value("DIZ" + blog + "." + user);
        }
        public static int CodeOfJoin(int project, int user)
        {
            return Checksum.Value("JOIN" + project + "." + user);
        }
        public static int CodeOfSayto(int blog, int user)
        {
            return Checksum.Value("BLOG" + blog + "@" + user);
        }
        public static int CodeOfWeiXin(int sayer, int listener)
        {
            return Checksum.Value("WX" + sayer + "TO" + listener);
        }
    }
}
