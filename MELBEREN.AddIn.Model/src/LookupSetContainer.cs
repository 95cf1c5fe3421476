/*
 * Holds lookup sets in two levels: an outer key by group name, then an inner string key to one
 * LookupSet. The map starts empty.
 */
using System.Collections.Generic;

namespace MELBEREN.AddIn.Model
{
    public class LookupSetContainer
    {
        /// <remarks>KEY:组别名称,Value:目标列表</remarks>
        public Dictionary<string, Dictionary<string, LookupSet>> Data { get; set; }

        public LookupSetContainer()
        {
            if (Data == null) Data = new Dictionary<string, Dictionary<string, LookupSet>>();
        }

    }
}
