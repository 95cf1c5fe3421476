/*
 * Wraps an exception as a WCF fault, using the exception's message as the fault reason and keeping
 * the exception in Exception.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace MELBEREN.AddIn.Model.Sys
{
    [DataContract]
    public class ServiceOperationFault : System.ServiceModel.FaultException
    {
        [DataMember]
        public Exception Exception { get; private set; }
        /// <summary>
        /// e must not be null, because e.Message is read while the base constructor is called.
        /// </summary>
        public ServiceOperationFault(Exception e)
            : base(e.Message)
        {
            this.Exception = e;
        }
    }
}
