/*
 * Carries a user account record: a Guid ID, role and employee links, login code, password, email
 * and an enabled flag. Guids that are never set read Guid.Empty.
 */
using System;
using System.Runtime.Serialization;

namespace MELBEREN.AddIn.Model
{
    [DataContract]
    public class UserSet
    {
        [DataMember]
        public Guid ID { get; set; }
        [DataMember]
        public Guid RoleUID { get; set; }
        [DataMember]
        public Guid EmployeeUID { get; set; }
        [DataMember]
        public String UserCode { get; set; }
        [DataMember]
        public String Password { get; set; }
        [DataMember]
        public String Email { get; set; }
        [DataMember]
        public bool Enabled { get; set; }
    }
}
