/*
 * One holiday: a date, a description and a row version.
 */
using System;

namespace Zalsavex.CallApplication.Model
{
    public class Holiday
    {
        public int Id { get; set; }
        public byte[] RowVersion { get; set; }
        public DateTime On { get; set; }
        public string Description { get; set; }
    }
}
