/*
 * Holds a string-to-string map plus an integer count and makes both serializable through
 * ISerializable. GetObjectData stores them under the names "count" and "map", and the
 * deserialization constructor reads them back under the same names. GetValue returns null for an
 * absent key, and SetKeyValue overwrites an existing key instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SpeedBall.Model
{
    ///<summary>
    ///缓存建议的来源map 
    /// </summary>
    [Serializable]
    class CacheMap : ISerializable
    {
        private int count = 0;
        private Dictionary<string, string> dic = new Dictionary<string, string>();

        public CacheMap()
        {
           
        }

        //反序列化函数
        public CacheMap(SerializationInfo info, StreamingContext ctxt)
        {
            // A failed read is logged and swallowed. If "count" fails, the object keeps count 0
            // and the initializer's empty map. If only "map" fails, count is restored but the map
            // stays empty.
            try
            {
                count = info.GetInt32("count");
                dic = (Dictionary<string,string>)info.GetValue("map", typeof(Dictionary<string,string>));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message);
            }
         
        }

        // 序列化函数
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("count", count);
            info.AddValue("map", dic);
        }

        internal string GetValue(string name)
        {
            string file = null;
            if (dic.TryGetValue(name, out file))
            {
                return file;
            }
            return null;
        }

        public void SetKeyValue(string key,string value)
        {
            // Add alone would throw on a duplicate key, so existing keys are assigned through the
            // indexer instead.
            if (dic.ContainsKey(key))
            {
                dic[key] = value;
            }
            else
            {
                dic.Add(key, value);
            }
        }
        public bool ContainsKey(string key)
        {
            return dic.ContainsKey(key);
        }

      
    }
}
