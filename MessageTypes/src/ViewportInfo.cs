/*
 * Serializable record of one viewport: its id, URL, event id and pinned flag.
 */
using System;

namespace MessageTypes
{
    [Serializable]
    public class ViewportInfo
    {
        public int ViewportID { get; set; }
        public string Url { get; set; }
        public int EventID { get; set; }
        public bool IsPinned { get; set; }
    }
}
