/*
 * Holds a monthly market plan for one branch company, with the plan itself carried as raw bytes in
 * Data. The constructor fills defaults, so a new instance targets the current month and branch 1.
 */
using System;

namespace MELBEREN.AddIn.Model
{
    /// <summary>
    /// 市场计划（KA月销售计划）
    /// </summary>
    public class BranchCompanyMarketPlansModel : BaseModel
    {
        public override string Code { get; set; }
        public BranchCompanyMarketPlansModel()
        {
            this.Code = "K2-001";
            // Format yyyy-MM gives a four-digit year and a two-digit month joined by a hyphen, so
            // these strings sort as text in date order.
            this.YearMonth = DateTime.Now.ToString("yyyy-MM");
            this.BranchCompanyID = 1;
        }
        /// <summary>
        /// 年月
        /// </summary>
        public string YearMonth { get; set; }  
        /// <summary>
        /// 分子公司ID
        /// </summary>
        public int BranchCompanyID { get; set; }
        /// <summary>
        /// 计划数据
        /// </summary>
        public byte[] Data { get; set; }
    }
}
