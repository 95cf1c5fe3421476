/*
 * Carries a signed-in user between client and service. It holds account identity and level, both
 * password fields, the linked employee and text-message account, login session details, freeze and
 * password-change flags, and two access-right maps. Every public property except UserType is a
 * data member, and most of them read and write a private field.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MELBEREN.AddIn.Model
{
    [DataContract]
    public class UserInfo
    {
        /// <summary>
        /// Backing fields start at 0, false or null, so an unset UserID or EmpID reads 0, the same
        /// as a real ID of 0.
        /// </summary>
        private int mUserID;
        private string mUserCode;
        private string mUserName;
        private string mPassword;
        private string mEncryptPassword;
        private int mUserLevel;
        private int mSMSUserID;
        private Boolean mSMSEnabled;
        private string mSMSUserName;
        private int mEmpID;
        private int mEmpTypeID;
        private int mEmpEntityID;
        private Boolean mHasFreeze;

        /// <summary>
        /// Nothing in this class issues or checks the ticket; it is only carried.
        /// </summary>
        [DataMember]
        public string UserTicket { get { return mUserTicket; } set { mUserTicket = value; } }
        /// <summary>
        /// UserLoginDate and ActivityDate stay DateTime.MinValue until they are assigned, and
        /// nothing here updates ActivityDate.
        /// </summary>
        [DataMember]
        public DateTime UserLoginDate { get { return mUserLoginDate; } set { mUserLoginDate = value; } }
        [DataMember]
        public DateTime ActivityDate { get { return mActivityDate; } set { mActivityDate = value; } }
        [DataMember]
        public string LoginIP { get { return mLoginIP; } set { mLoginIP = value; } }
        [DataMember]
        public string LoginComputerName { get { return mLoginComputerName; } set { mLoginComputerName = value; } }
        /// <summary>
        /// The setter swaps in the whole map and does not merge entries.
        /// </summary>
        [DataMember]
        public Dictionary<int, string> UserFuncAccessInfo { get { return mUserFuncAccessInfo; } set { mUserFuncAccessInfo = value; } }
        [DataMember]
        public Dictionary<string, string> UserObjectAccessInfo { get { return mUserObjectAccessInfo; } set { mUserObjectAccessInfo = value; } }

        /// <summary>
        /// Both maps are non-null for objects created with new, because these initializers run
        /// there.
        /// </summary>
        Dictionary<int, string> mUserFuncAccessInfo = new Dictionary<int, string>();
        /// <summary>
        /// The comparer makes "Order" and "ORDER" hit the same key. A dictionary passed to the
        /// setter keeps its own comparer, and a deserialized object skips this initializer and gets
        /// its map from the serializer.
        /// </summary>
        Dictionary<string, string> mUserObjectAccessInfo = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

        private string mUserTicket;
        private DateTime mUserLoginDate;
        private DateTime mActivityDate;
        private string mLoginIP; //用户登录的IP
        private string mLoginComputerName;//用户登录的计算机名称

        /// <summary>
        /// 用户ID
        /// </summary>
        [DataMember]
        public int UserID { get { return mUserID; } set { mUserID = value; } }
        /// <summary>
        /// 用户编号
        /// </summary>
        [DataMember]
        public string UserCode { get { return mUserCode; } set { mUserCode = value; } }
        /// <summary>
        /// 用户姓名
        /// </summary>
        [DataMember]
        public string UserName { get { return mUserName; } set { mUserName = value; } }
        /// <summary>
        /// 登录密码
        /// </summary>
        [DataMember]
        public string Password { get { return mPassword; } set { mPassword = value; } }
        /// <summary>
        /// 加密过的登录密码
        /// </summary>
        [DataMember]
        public string EncryptPassword { get { return mEncryptPassword; } set { mEncryptPassword = value; } }
        /// <summary>
        /// 用户级别
        /// </summary>
        [DataMember]
        public int UserLevel { get { return mUserLevel; } set { mUserLevel = value; } }
        /// <summary>
        /// 短信系统用户ID
        /// </summary>
        [DataMember]
        public int SMSUserID { get { return mSMSUserID; } set { mSMSUserID = value; } }
        /// <summary>
        /// 是否开通发送手机短信的服务
        /// </summary>
        [DataMember]
        public Boolean SMSEnabled { get { return mSMSEnabled; } set { mSMSEnabled = value; } }
        /// <summary>
        /// 短信系统用户登录名称
        /// </summary>
        [DataMember]
        public string SMSUserName { get { return mSMSUserName; } set { mSMSUserName = value; } }
        /// <summary>
        /// 关联的员工ID
        /// </summary>
        [DataMember]
        public int EmpID { get { return mEmpID; } set { mEmpID = value; } }
        /// <summary>
        /// 关联员工的手机
        /// </summary>
        [DataMember]
        public string MobileNo { get; set; }
        /// <summary>
        /// 关联的员工类别ID
        /// </summary>
        [DataMember]
        public int EmpTypeID { get { return mEmpTypeID; } set { mEmpTypeID = value; } }
        /// <summary>
        /// 关联的员工实体ID
        /// </summary>
        [DataMember]
        public int EmpEntityID { get { return mEmpEntityID; } set { mEmpEntityID = value; } }
        /// <summary>
        /// 是否冻结
        /// </summary>
        [DataMember]
        public Boolean HasFreeze { get { return mHasFreeze; } set { mHasFreeze = value; } }
        [DataMember]
        public Boolean IsViewAllData { get; set; }
        [DataMember]
        public Boolean IsUpdatePwd { get; set; }
        /// <summary>
        /// Stays DateTime.MinValue unless it is set; changing Password does not touch it.
        /// </summary>
        [DataMember]
        public DateTime LastUpdatePwdTime { get; set; }
        /// <summary>
        /// Kept out of the contract, so on the receiving side UserType is null until code there
        /// assigns it.
        /// </summary>
        [IgnoreDataMember]
        /// <summary>
        /// 特殊用户类型要指定用户类型
        /// </summary>
        public UserType UserType { get; set; }
    }

    /// <summary>
    /// Plain class with no contract attributes, pairing a type code with the ID and name of its
    /// related entity. Nothing here checks UserTypeID against the listed codes.
    /// </summary>
    public class UserType
    {
        /// <summary>
        /// 用户类型【1、经销商 2、信赖之星 3、T5往上职位人员 4、品牌 5、分子公司领导 6、管理员 9、一般用户】
        /// </summary>
        public int UserTypeID { get; set; }
        public string UserTypeName { get; set; }
        /// <summary>
        /// 向左寻找的关系实体ID，如：UserTypeID=2（关系为3）的RefEntityID=3（具体ID值）
        /// </summary>
        public int RefEntityID { get; set; }
        /// <summary>
        /// 关联的实体名称，如：UserTypeID=2（关系为3）的RefEntity=客户/员工/专柜/分子公司 
        /// </summary>
        public string RefEntityName { get; set; }


    }
}
