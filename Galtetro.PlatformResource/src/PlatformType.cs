namespace Galtetro.PlatformResource
{
    /// <summary>
    /// 不同的平台类型
    /// </summary>
    public enum PlatformType
    {
        /// <summary>
        /// 没有指定平台类型
        /// </summary>
        UnKnown,

        /// <summary>
        /// 审计平台
        /// </summary>
        AuditPlatform,

        /// <summary>
        /// 企业报告平台
        /// </summary>
        EnterpriseReportPlatform,
        /// <summary>
        /// 企业报告内审版
        /// </summary>
        EnterpriseManagerPlatform,
        /// <summary>
        /// 企业报告内审版的简称
        /// </summary>
        Manager = EnterpriseManagerPlatform,

        /// <summary>
        /// 表格开发平台
        /// </summary>
        TableDevelopPlatform,
        /// <summary>
        /// 生产成本会计系统
        /// </summary>
        ProductionCostAccountingSystem,
        /// <summary>
        /// 合同台账管理系统
        /// </summary>
        ContractLedgerManagementSystem,
        /// <summary>
        /// 研发费用台账管理系统
        /// </summary>
        RDExpenseLedgerSystem,
        /// <summary>
        /// 销售订单管理系统
        /// </summary>
        SalesOrderManagementSystem,
        /// <summary>
        /// 进销存管理系统
        /// </summary>
        PSIManagementSystem,
        /// <summary>
        /// 工程项目管理系统
        /// </summary>
        ProjectLedgerManagementSystem,
        /// <summary>
        /// 定制平台
        /// </summary>
        Custom
    }
}
