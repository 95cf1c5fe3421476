/*
 * Carries a workflow instance header (site, workflow, form with its IsPMOForm flag, biller,
 * creation time, and numeric status with display text) together with its step records.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MELBEREN.AddIn.Model
{
    [DataContract]
    public class WorkFlowInstanceSet
    {
        [DataMember]
        public Guid WorkFlowInstanceUID { get; set; }
        [DataMember]
        public Guid SiteUID { get; set; }
        [DataMember]
        public Guid WorkFlowUID { get; set; }
        [DataMember]
        public Guid WorkFormUID { get; set; }
        [DataMember]
        public Boolean IsPMOForm { get; set; }
        [DataMember]
        public Guid BillerUID { get; set; }
        [DataMember]
        public DateTime InsertDateTime { get; set; }
        [DataMember]
        public int Status { get; set; }
        [DataMember]
        public string StatusText { get; set; }
        [DataMember]
        public List<WorkFlowInstanceDetailSet> WorkFlowInstanceDetailSets { get; set; }

        /// <summary>
        /// New instances start with an empty step list. A deserialized instance gets only what its
        /// payload held, because DataContractSerializer does not run constructors, so the list can
        /// be null there.
        /// </summary>
        public WorkFlowInstanceSet()
        {
            if (WorkFlowInstanceDetailSets == null)
            {
                WorkFlowInstanceDetailSets = new List<WorkFlowInstanceDetailSet>();
            }
        }
    }
}
