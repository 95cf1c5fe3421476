/*
 * Builds a tree of lookup entries, where each node has display Text, an optional Value and child
 * Items. Children are grouped by their Name field. GetGroupNames lists the distinct names, and
 * FindGroup returns the children under one name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace MELBEREN.AddIn.Model
{
    //
    // 摘要:
    //     为通用列表定制，不需要指定数据源，程序会自动生成列表
    [DataContract]
    public class LookupSet
    {
        [DataMember]
        public Boolean IsRelationSet { get; set; }
        [DataMember]
        public Guid Key { get; set; }
        /// <summary>
        /// 分组的名称
        /// </summary>
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// 所有Items的Text都会显示在输入框中。
        /// </summary>
        [DataMember]
        public string Text { get; set; }
        [DataMember]
        public Boolean Disabled { get; set; }
        /// <summary>
        /// m_Value可以不指定，默认与Text相同
        /// </summary>
        [DataMember]
        public string Value { get; set; }
        [DataMember]
        public Object Tag { get; set; }
        [DataMember]
        public List<LookupSet> Items { get; set; }
        [DataMember]
        public byte[] DsData { get; set; }
        /// <summary>
        /// The list starts empty for objects made with new. DataContractSerializer does not run
        /// constructors, so a received object has only the Items its payload held, and the loops
        /// below throw if that is null.
        /// </summary>
        public LookupSet()
        {
            if (Items == null) Items = new List<LookupSet>();
        }
        public override string ToString()
        {
            return this.Text;
        }
        /// <summary>
        /// Keeps first-seen order and compares names case-sensitively. For example, children named
        /// "A", "a", "B" give three names, and a null Name is listed once.
        /// </summary>
        public string[] GetGroupNames()
        {
            List<string> list = new List<string>();
            foreach (LookupSet item in Items)
            {
                if (!list.Contains(item.Name))
                    list.Add(item.Name);
            }
            return list.ToArray();
        }
        /// <summary>
        /// Matches names ignoring case, so FindGroup("a") returns both "A" and "a" children from
        /// the example above. FindGroup(null) returns the children whose Name is null, and no match
        /// gives an empty list.
        /// </summary>
        public List<LookupSet> FindGroup(string GroupName)
        {
            List<LookupSet> list = new List<LookupSet>();
            foreach (var item in Items)
            {
                if (string.Equals(item.Name, GroupName, StringComparison.OrdinalIgnoreCase))
                    list.Add(item);
            }
            return list;
        }
    }
}
