/*
 * Carries one approval action on a workflow step. Guids name the instance, its detail row, the
 * node, the form and the workflow, plus the biller and the previous user. The numeric Action code
 * is not defined in this code, and Comments holds free text. The Guids match the fields of the
 * same names on WorkFlowInstanceSet and WorkFlowInstanceDetailSet.
 */
using System;
using System.Runtime.Serialization;

namespace MELBEREN.AddIn.Model
{
    [DataContract]
    public class ApproveSet
    {
        [DataMember]
        public Guid WorkFlowInstanceDetailUID { get; set; }
        [DataMember]
        public Guid WorkFlowInstanceUID { get; set; }
        [DataMember]
        public Guid WorkFlowNodeUID { get; set; }
        [DataMember]
        public Guid WorkFormUID { get; set; }
        [DataMember]
        public Boolean IsPMOForm { get; set; }
        [DataMember]
        public Guid BillerUID { get; set; }
        [DataMember]
        public Guid WorkFlowUID { get; set; }
        [DataMember]
        public Guid PreUserUID { get; set; }
        [DataMember]
        public int Action { get; set; }
        [DataMember]
        public string Comments { get; set; }
        public ApproveSet()
        {
        }
    }
}
