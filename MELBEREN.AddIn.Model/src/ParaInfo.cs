/*
 * Defines the request and result contracts for two kinds of service calls. A query goes in a
 * QueryParaInfo: QueryType picks the query, DsParas holds its parameters as bytes, and ResultType
 * asks for a DataSet or items. A bill call goes in a BillParasInfo, where OperateType and BLLType
 * pick the operation and handler and byte payloads travel in DsParas and XMLData. The answer comes
 * back as XML bytes in a BillResult. The enums are data contracts whose members all carry
 * EnumMember, so both sides must hold matching member names.
 */
using System.Runtime.Serialization;

namespace MELBEREN.AddIn.Model
{
    /// <summary>
    /// Every enum field here defaults to its zero member, so a fresh instance asks for query NONE
    /// with a DataSet result.
    /// </summary>
    [DataContract]
    public class QueryParaInfo
    {
        /// <summary>
        /// Left unset, this is QueryType.NONE.
        /// </summary>
        [DataMember]
        public QueryType QueryType { get; set; }
        [DataMember]
        public bool IsRefresh { get; set; }
        /// <summary>
        /// 查询的参数
        /// </summary>
        [DataMember]
        public byte[] DsParas { get; set; }
        /// <summary>
        /// 结果类型
        /// </summary>
        [DataMember]
        public ResultType ResultType { get; set; }
        public QueryParaInfo()
        {

        }
    }

    /// <summary>
    /// Holds only the returned XML bytes; XMLData is null until a value is assigned.
    /// </summary>
    [DataContract]
    public class BillResult
    {
        /// <summary>
        /// 返回Bill的xml  byte数组值
        /// </summary>
        [DataMember]
        public byte[] XMLData { get; set; }
        public BillResult()
        {

        }
    }

    /// <summary>
    /// OperateType and BLLType default to NONE. DsParas and XMLData stay null unless they are set,
    /// and nothing here requires either one.
    /// </summary>
    [DataContract]
    public class BillParasInfo
    {

        /// <summary>
        /// 请求参数
        /// </summary>
        [DataMember]
        public byte[] DsParas { get; set; }
        /// <summary>
        /// 请求操作类型
        /// 增删改查     复制  审核  转下一步单据
        /// </summary>
        [DataMember]
        public OperateType OperateType { get; set; }
        /// <summary>
        /// 请求BLL的类型
        /// </summary>
        [DataMember]
        public BLLType BLLType { get; set; }
        /// <summary>
        /// 传进来的xml  byte数组值
        /// </summary>
        [DataMember]
        public byte[] XMLData { get; set; }
        public BillParasInfo()
        {

        }
    }


    /// <summary>
    /// With EnumMember, values cross the wire by member name, not by number. Renaming a member
    /// changes the contract, and a cast value with no member, such as (BLLType)12, cannot be
    /// serialized.
    /// </summary>
    [DataContract]
    public enum BLLType
    {
        [EnumMember]
        NONE = 0,
        [EnumMember]
        KIBGSalePlanExcel= 1,
        [EnumMember]
        KIMallOrderExcel = 2,
        [EnumMember]
        KIMallPOSExcel = 3,
        [EnumMember]
        KIMallStoreMapExcel = 4,
        [EnumMember]
        KIMallProdMapExcel = 5,
        [EnumMember]
        KIMallStoreConfigExcel = 6,
        [EnumMember]
        KIMallProdConfigExcel = 7,
        [EnumMember]
        KIMallPOSStoreMapExcel = 8,
        [EnumMember]
        KIMallUserExcel = 9,
        [EnumMember]
        KIMallPOSMonthDataExcel = 10,
        [EnumMember]
        KIMallOrderProdMapExcel = 11,
    }


    /// <summary>
    /// The wire-by-name rule above applies here too. Defined values run from 0 through 6, with NONE
    /// as the default for an unset field.
    /// </summary>
    [DataContract]
    public enum OperateType
    {
        [EnumMember]
        NONE = 0,
        [EnumMember]
        GetData = 1,
        [EnumMember]
        SaveData = 2,
        [EnumMember]
        GetBrowse = 3,
        [EnumMember]
        BatchSaveData = 4,
        [EnumMember]
        BeforeBatchSaveData = 5,
        [EnumMember]
        AfterBatchSaveDataCommit = 6,
    }


    /// <summary>
    /// Values run from 0 through 67 with no gaps, and each one travels by its name. New queries
    /// therefore need a new member on both sides, and numbers above 67 cannot be sent.
    /// </summary>
    [DataContract]
    public enum QueryType
    {
        [EnumMember]
        NONE = 0,
        [EnumMember]
        GetActModeType = 1,
        [EnumMember]
        GetActFormType = 2,
        [EnumMember]
        GetApplyOrgBranchRelation = 3,
        [EnumMember]
        GetBillType = 4,
        [EnumMember]
        GetBranchSpaceRelation = 5,
        [EnumMember]
        GetCustCitySysEndCustEndAddrRelation = 6,
        [EnumMember]
        GetInvoiceType = 7,
        [EnumMember]
        GetLatitude = 8,
        [EnumMember]
        GetSPItemType = 9,
        [EnumMember]
        GetActThemeCode = 10,
        [EnumMember]
        GetChannel = 11,
        [EnumMember]
        GetProdBrandBreedSpecGroupRelation = 12,
        [EnumMember]
        GetUserType = 13,
        [EnumMember]
        GetBranchCustRelation = 14,
        [EnumMember]
        GetBGTypeNOBGExpenseGraList = 15,
        [EnumMember]
        GetBGInvestTypeList = 16,
        [EnumMember]
        GetSaleFeeRpt =17,
        [EnumMember]
        GetSpec = 18,
        [EnumMember]
        GetBGActEndCust = 19,
        [EnumMember]
        GetStandarSystem = 20,
        [EnumMember]
        GetItemGroupType = 21,
        [EnumMember]
        GetSaleRawDataLog = 22,
        [EnumMember]
        BBearTypeName = 23,
        [EnumMember]
        GetMallSAPMallMaterialInfo = 24,
        [EnumMember]
        GetMallEndCilentInfo = 25,
        [EnumMember]
        GetMallSAPMaterialUnitList = 26,
        [EnumMember]
        GetMallBranchList = 27,
        [EnumMember]
        GetTransportModeDescList = 28,
        [EnumMember]
        GetOrgModernChannelType = 29,
        [EnumMember]
        QueryKIMallPOSDetlResult = 30,
        [EnumMember]
        QueryKIMallOrderDetlResult = 31,
        [EnumMember]
        GetUserOrgBranch = 32,
        [EnumMember]
        GetMallStoreMapEndCilentInfo = 33,
        [EnumMember]
        GetMallStoreMapProdLineInfo = 34,
        [EnumMember]
        GetMallStoreMapCustSys = 35,
        [EnumMember]
        QueryKIMallStoreMaplResult = 36,
        [EnumMember]
        QueryKIMallProdMaplResult = 37,
        [EnumMember]
        KIMallPOSReport = 38,
        [EnumMember]
        GetSAPMaterialInfo = 39,
        [EnumMember]
        GetMDPStandardList = 40,
        [EnumMember]
        GetMallStoreMapCustInfo = 41,
        [EnumMember]
        FirbiddenStoreResult = 42,
        [EnumMember]
        FirbiddenProdResult = 43,
        [EnumMember]
        GetMallBasicStoreList = 44,
        [EnumMember]
        GetMallBasicProdList = 45,
        [EnumMember]
        GetBranchCountyList = 46,
        [EnumMember]
        QueryKIMallPOSStoreMapResult = 47,
        [EnumMember]
        FirbiddenPOSStoreResult = 48,
        [EnumMember]
        GetMallProdConfigList  = 49,
        [EnumMember]
        GetMatchProdAndStoreDataSet = 50,
        [EnumMember]
        QueryKIMallPOSOriData = 51,
        [EnumMember]
        QueryKIMallOrderOriData = 52,
        [EnumMember]
        KIMallUnMapPOSOriData = 53,
        [EnumMember]
        KIMallUnMapOrderOriData = 54,
        [EnumMember]
        KIMallUnMapProdConfigData = 55,
        [EnumMember]
        QueryKIMallUnMapProdConfigData = 56,
        [EnumMember]
        UpdateKIMallTransportUser = 57,
        [EnumMember]
        RequestOrderDataNotice = 58,
        [EnumMember]
        GetKIMallUser = 59,
        [EnumMember]
        UpdateExcelKIMallUser = 60,
        [EnumMember]
        KIMallPOSMontDatahReport = 61,
        [EnumMember]
        QueryKIMallPOMonthDataResult = 62,
        [EnumMember]
        QueryKIMallOrderProdMaplResult = 63,
        [EnumMember]
        FirbiddenOrderProdResult = 64,
        [EnumMember]
        GetFactoryList = 65,
        [EnumMember]
        GetCustInverstTypeList = 66,
        [EnumMember]
        InitPlansBllBaseData = 67,
    }

    /// <summary>
    /// An unset ResultType is DataSet because that member has the value 0; Items has to be chosen
    /// explicitly.
    /// </summary>
    [DataContract]
    public enum ResultType
    {
        [EnumMember]
        DataSet = 0,
        [EnumMember]
        Items = 1,
    }
}
