/*
 * Describes a named entry whose size string tracks how many group indexes it holds.
 */
using System.Collections.Generic;

namespace SpeedBall
{
    internal class KilledProcessModel
    {
        public KilledProcessModel()
        {
            method = "groupAll";
            groupIndex = new List<int>();
            size = "";
        }

        public string name { get; set; }
        public string method { get; set; }
        public List<int> groupIndex { get; set; }
        public string size { get; set; }
        public bool isKilled { get; set; }

        /// <summary>
        /// Appends the index and rewrites size as the new count, so two calls leave size as "2".
        /// </summary>
        public void InsertId(int a)
        {
            groupIndex.Add(a);
            size = groupIndex.Count.ToString();
        }
    }
}
