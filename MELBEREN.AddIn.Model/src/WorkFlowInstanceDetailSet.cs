/*
 * Records one step in a workflow instance. WorkFlowInstanceUID links it to its instance and
 * WorkFlowNodeUID to its node, alongside the previous and current users, the time, a numeric
 * Action with its display text, comments and approver names. Nothing here keeps ActionText in step
 * with Action.
 */
using System;
using System.Runtime.Serialization;

namespace MELBEREN.AddIn.Model
{
    [DataContract]
    public class WorkFlowInstanceDetailSet
    {
        [DataMember]
        public Guid WorkFlowInstanceDetailUID { get; set; }
        [DataMember]
        public Guid WorkFlowInstanceUID { get; set; }
        [DataMember]
        public Guid WorkFlowNodeUID { get; set; }
        [DataMember]
        public Guid PreUserUID { get; set; }
        [DataMember]
        public Guid CurrentUserUID { get; set; }
        [DataMember]
        public DateTime InsertDateTime { get; set; }
        [DataMember]
        public int Action { get; set; }
        [DataMember]
        public string ActionText { get; set; }
        [DataMember]
        public string Comments { get; set; }
        [DataMember]
        public string NodeName { get; set; }
        [DataMember]
        public string LastApprover { get; set; }
        [DataMember]
        public string Approver { get; set; }
    }
}
