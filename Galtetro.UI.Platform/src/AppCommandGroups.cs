namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 命令组实例缓存容器。
    /// 所有命令组实例均为"共享的"——在同一上下文中多次调用同一方法始终返回同一实例。
    /// </summary>
    public static class AppCommandGroups
    {
        /// <summary>工作项目类命令组（C10 显示区）。</summary>
        public static AppGroupProjects Projects { get; } = new AppGroupProjects();

        /// <summary>最近使用工作项目类命令组（A01 暗色卡片区）。</summary>
        public static AppGroupRecentProjects RecentProjects { get; } = new AppGroupRecentProjects();

        /// <summary>最近使用模板类命令组（A01 亮色·文件屏左下）。</summary>
        public static AppGroupRecentTemplates RecentTemplates { get; } = new AppGroupRecentTemplates();

        /// <summary>用户管理类命令组（A01 暗色卡片区）。</summary>
        public static AppGroupUserManage UserManage { get; } = new AppGroupUserManage();

        /// <summary>文件管理类命令组（A01 文件屏上 + 亮色·文件屏下）。</summary>
        public static AppGroupFileManage FileManage { get; } = new AppGroupFileManage();

        /// <summary>管理变量类命令组（A01 文件屏左下）。</summary>
        public static AppGroupManageVariables ManageVariables { get; } = new AppGroupManageVariables();

        /// <summary>系统类命令组（A01 文件屏右下）。</summary>
        public static AppGroupSystem System { get; } = new AppGroupSystem();

        /// <summary>编制类命令组（B01 造账区左上）。</summary>
        public static AppGroupMakeLedger MakeLedger { get; } = new AppGroupMakeLedger();

        /// <summary>管理账表类命令组（B01 净底区左上）。</summary>
        public static AppGroupManageLedgers ManageLedgers { get; } = new AppGroupManageLedgers();

        /// <summary>最近使用账表类命令组（B01 暗色卡片区左末）。</summary>
        public static AppGroupRecentLedgers RecentLedgers { get; } = new AppGroupRecentLedgers();

        /// <summary>账表查询类命令组（B01 查看区左上）。</summary>
        public static AppGroupLedgerQuery LedgerQuery { get; } = new AppGroupLedgerQuery();

        /// <summary>账表解析类命令组（B01 查看区左中）。</summary>
        public static AppGroupLedgerAnalysis LedgerAnalysis { get; } = new AppGroupLedgerAnalysis();

        /// <summary>从账表填列类命令组（B01 查看区左中·暗色卡片）。</summary>
        public static AppGroupFillFromLedger FillFromLedger { get; } = new AppGroupFillFromLedger();

        /// <summary>账表打印类命令组（B01 查看区左下）。</summary>
        public static AppGroupLedgerPrint LedgerPrint { get; } = new AppGroupLedgerPrint();

        /// <summary>表格样式类命令组（B04 项卡一·格式屏左上）。</summary>
        public static AppGroupTableStyle TableStyle { get; } = new AppGroupTableStyle();

        /// <summary>显示选项类命令组（B04 项卡一·格式屏上）。</summary>
        public static AppGroupDisplayOptions DisplayOptions { get; } = new AppGroupDisplayOptions();

        /// <summary>文档表格样式类命令组（B04 项卡一·格式屏中）。</summary>
        public static AppGroupDocTableStyle DocTableStyle { get; } = new AppGroupDocTableStyle();

        /// <summary>表格锁定类命令组（B04 项卡一·格式屏下）。</summary>
        public static AppGroupTableLock TableLock { get; } = new AppGroupTableLock();

        /// <summary>表格格式刷类命令组（B04 项卡一·格式屏右上）。</summary>
        public static AppGroupFormatBrush FormatBrush { get; } = new AppGroupFormatBrush();

        /// <summary>行类命令组（B04 项卡一·格式屏右中）。</summary>
        public static AppGroupRow Row { get; } = new AppGroupRow();

        /// <summary>列类命令组（B04 项卡一·格式屏右下·黑色底）。</summary>
        public static AppGroupColumn Column { get; } = new AppGroupColumn();

        /// <summary>单元格类命令组（B04 项卡一·格式屏右下·白色底）。</summary>
        public static AppGroupMergeCell MergeCell { get; } = new AppGroupMergeCell();

        /// <summary>文字格式类命令组（B04 项卡二·文字屏左上）。</summary>
        public static AppGroupTableCharFormat TableCharFormat { get; } = new AppGroupTableCharFormat();

        /// <summary>文字对齐类命令组（B04 项卡二·文字屏左中）。</summary>
        public static AppGroupAlign Align { get; } = new AppGroupAlign();

        /// <summary>段落缩进类命令组（B04 项卡二·文字屏中）。</summary>
        public static AppGroupIndent Indent { get; } = new AppGroupIndent();

        /// <summary>数据格式类命令组（B04 项卡二·文字屏右上）。</summary>
        public static AppGroupDataFormat DataFormat { get; } = new AppGroupDataFormat();

        /// <summary>辅助编辑类命令组（B04 项卡二·文字屏右下）。</summary>
        public static AppGroupAuxEdit AuxEdit { get; } = new AppGroupAuxEdit();

        /// <summary>查找命令组（B01 查看区中/右）。</summary>
        public static AppGroupFind Find { get; } = new AppGroupFind();

        /// <summary>文档锁定命令组（B03 项卡一·审屏左上）。</summary>
        public static AppGroupDocumentLock DocumentLock { get; } = new AppGroupDocumentLock();

        /// <summary>剪贴板命令组（B02 项卡一·写屏左上）。</summary>
        public static AppGroupClipboard Clipboard { get; } = new AppGroupClipboard();

        /// <summary>文档文字格式命令组（B02 项卡二·校屏左上/右上）。</summary>
        public static AppGroupDocumentCharFormat DocumentCharFormat { get; } = new AppGroupDocumentCharFormat();

        /// <summary>段落格式命令组（B02 项卡二·校屏左中/右中）。</summary>
        public static AppGroupParagraphFormat ParagraphFormat { get; } = new AppGroupParagraphFormat();

        /// <summary>插入命令组（B02 项卡三·插屏左上）。</summary>
        public static AppGroupInsert Insert { get; } = new AppGroupInsert();

        /// <summary>文档查找命令组（B02 项卡一·写屏左下）。</summary>
        public static AppGroupDocFind DocFind { get; } = new AppGroupDocFind();

        /// <summary>表格样式刷命令组（B02 项卡一·写屏右中，暗色主题）。</summary>
        public static AppGroupTableStyleBrush TableStyleBrush { get; } = new AppGroupTableStyleBrush();

        /// <summary>汇集分账类命令组（B02 造账区左中）。</summary>
        public static AppGroupCollectLedger CollectLedger { get; } = new AppGroupCollectLedger();

        /// <summary>合并报表类命令组（B02 造账区左下）。</summary>
        public static AppGroupConsolidate Consolidate { get; } = new AppGroupConsolidate();

        /// <summary>引用类命令组（B01 查看区右/B02 造账区左中&amp;左下）。</summary>
        public static AppGroupReference Reference { get; } = new AppGroupReference();

        /// <summary>确认类命令组（B03 项卡一·审屏左上）。</summary>
        public static AppGroupConfirmation Confirmation { get; } = new AppGroupConfirmation();

        /// <summary>计算表格类命令组（B03 项卡二·"计算表格"第一行）。</summary>
        public static AppGroupCalculateTable CalculateTable { get; } = new AppGroupCalculateTable();

        /// <summary>校验表格类命令组（B03 项卡二·"校验表格"第一行）。</summary>
        public static AppGroupValidateTable ValidateTable { get; } = new AppGroupValidateTable();

        /// <summary>校验文档类命令组（B03 项卡三·"校验文档"第一行）。</summary>
        public static AppGroupValidateDocument ValidateDocument { get; } = new AppGroupValidateDocument();

        /// <summary>格式纸类命令组（B03 项卡一·"打印设置"全列第一行）。</summary>
        public static AppGroupPaper Paper { get; } = new AppGroupPaper();

        /// <summary>纸张定向类命令组（B03 项卡一·"打印设置"全列第二行）。</summary>
        public static AppGroupPaperOrientation PaperOrientation { get; } = new AppGroupPaperOrientation();

        /// <summary>输出比例类命令组（B03 项卡一·"打印设置"全列第三行）。</summary>
        public static AppGroupPrintScale PrintScale { get; } = new AppGroupPrintScale();

        /// <summary>正文边距类命令组（B03 项卡一·"打印设置"全列第四行）。</summary>
        public static AppGroupMargin Margin { get; } = new AppGroupMargin();

        /// <summary>页眉边距类命令组（B03 项卡一·"打印设置"全列第五行）。</summary>
        public static AppGroupHeaderMargin HeaderMargin { get; } = new AppGroupHeaderMargin();

        /// <summary>页眉类命令组（B03 项卡一·"打印设置"右一列）。</summary>
        public static AppGroupHeader Header { get; } = new AppGroupHeader();

        /// <summary>打印类命令组（B03 项卡一·"打印设置"右二列）。</summary>
        public static AppGroupPrintMisc PrintMisc { get; } = new AppGroupPrintMisc();

        /// <summary>打印预览类命令组（B03 项卡一·"打印"第三行）。</summary>
        public static AppGroupPrintPreview PrintPreview { get; } = new AppGroupPrintPreview();

        /// <summary>输出类命令组（B03 项卡一·"打印"第四行）。</summary>
        public static AppGroupExport Export { get; } = new AppGroupExport();

        /// <summary>应用范围类命令组（B03 项卡二·"计算表格&amp;校验表格"右第二行）。</summary>
        public static AppGroupApplyRange ApplyRange { get; } = new AppGroupApplyRange();

        /// <summary>帮助类命令组（B03 项卡三·"校验文档"第二行）。</summary>
        public static AppGroupHelp Help { get; } = new AppGroupHelp();

        /// <summary>公式工片类命令组（B03 项卡三·"校验文档"第三行）。</summary>
        public static AppGroupFormulaTip FormulaTip { get; } = new AppGroupFormulaTip();

        /// <summary>批量格式及填值类命令组（B04 项卡三）。</summary>
        public static AppGroupBatchColumn BatchColumn { get; } = new AppGroupBatchColumn();

        /// <summary>会员管理类命令组（B04 项卡三第一行第一列）。</summary>
        public static AppGroupMemberManage MemberManage { get; } = new AppGroupMemberManage();

        /// <summary>票文字格式类命令组（B04 项卡一）。</summary>
        public static AppGroupTicketFont TicketFont { get; } = new AppGroupTicketFont();

        /// <summary>票文字对齐类命令组（B04 项卡一）。</summary>
        public static AppGroupTicketAlign TicketAlign { get; } = new AppGroupTicketAlign();

        /// <summary>票文字缩进类命令组（B04 项卡一）。</summary>
        public static AppGroupTicketIndent TicketIndent { get; } = new AppGroupTicketIndent();

        /// <summary>票边框类命令组（B04 项卡二 第1row 第1col）。</summary>
        public static AppGroupTicketBorder TicketBorder { get; } = new AppGroupTicketBorder();

        /// <summary>票管理类命令组（B04 项卡二 第2row 第1col）。</summary>
        public static AppGroupTicketManage TicketManage { get; } = new AppGroupTicketManage();

        /// <summary>票行类命令组（B04 项卡二 第1row 第2col）。</summary>
        public static AppGroupTicketRow TicketRow { get; } = new AppGroupTicketRow();

        /// <summary>票列类命令组（B04 项卡二 第1row 第3col）。</summary>
        public static AppGroupTicketColumn TicketColumn { get; } = new AppGroupTicketColumn();

        /// <summary>票列移定位类命令组（B04 项卡二 第2row 第2col）。</summary>
        public static AppGroupTicketColumnMove TicketColumnMove { get; } = new AppGroupTicketColumnMove();

        /// <summary>票模式类命令组（B04 项卡二 第2row 第3col）。</summary>
        public static AppGroupTicketMode TicketMode { get; } = new AppGroupTicketMode();

        /// <summary>票格式类命令组（B04 项卡二 第1row 第4col）。</summary>
        public static AppGroupTicketFormat TicketFormat { get; } = new AppGroupTicketFormat();

        /// <summary>控制公式类命令组（B04 项卡二 第2row 第4col）。</summary>
        public static AppGroupControlFormula ControlFormula { get; } = new AppGroupControlFormula();

        /// <summary>票导入类命令组（B04 项卡二 第1row 第5col）。</summary>
        public static AppGroupTicketImport TicketImport { get; } = new AppGroupTicketImport();

        /// <summary>票锁定类命令组（B04 项卡二 第1row 第6col）。</summary>
        public static AppGroupTicketLock TicketLock { get; } = new AppGroupTicketLock();

        /// <summary>票格式设置类命令组（B04 项卡一·格式屏右上）。</summary>
        public static AppGroupTitleRow TitleRow { get; } = new AppGroupTitleRow();

        /// <summary>票格式设置类命令组（B04 项卡一·格式屏右下）。</summary>
        public static AppGroupTitleColumn TitleColumn { get; } = new AppGroupTitleColumn();

    }
}
