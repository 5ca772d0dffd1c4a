using System;

namespace Elvitra.Diss
{
    /// <summary>
    /// Plain settable values; nothing here checks the ranges of Model, MaxUser or Period.
    /// </summary>
    public class UKeyInfo
    {
        public int Model { get; set; }
        public int MaxUser { get; set; }
        public DateTime Period { get; set; }
    }
}
