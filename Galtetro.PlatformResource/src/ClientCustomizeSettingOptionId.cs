using System;

namespace Galtetro.PlatformResource
{
    /// <summary>
    /// 客户化设置项的配置ID，定义在配置文件 customizeClientSecondarySetting.xml 中
    /// </summary>
    public static class ClientCustomizeSettingOptionId
    {
        /// <summary>
        /// 启动更新程序的主窗口边框颜色
        /// </summary>
        public const String updater_main_window_border_color = "updater_main_window_border_color";

        /// <summary>
        /// 启动更新程序的主窗口按钮颜色
        /// </summary>
        public const String updater_main_window_button_color = "updater_main_window_button_color";

        /// <summary>
        /// 启动更新程序的主窗口进度条背景色
        /// </summary>
        public const String updater_main_window_progress_bar_background_color = "updater_main_window_progress_bar_background_color";

        /// <summary>
        /// 启动更新程序的主窗口背景色渐变开始
        /// </summary>
        public const String updater_main_window_background_gradient_color_start = "updater_main_window_background_gradient_color_start";

        /// <summary>
        /// 启动更新程序的主窗口背景色渐变结束
        /// </summary>
        public const String updater_main_window_background_gradient_color_end = "updater_main_window_background_gradient_color_end";

        /// <summary>
        /// 客户端平台应用程序名称
        /// </summary>
        public const String client_platform_application_name = "client_platform_application_name";

        /// <summary>
        /// 标准版本程序名称后面的附加字符串
        /// </summary>
        public const String application_name_postfix_on_standard_edition = "application_name_postfix_on_standard_edition";

        /// <summary>
        /// 专业版本程序名称后面的附加字符串
        /// </summary>
        public const String application_name_postfix_on_professional_edition = "application_name_postfix_on_professional_edition";

        /// <summary>
        /// 旗舰版本程序名称后面的附加字符串
        /// </summary>
        public const String application_name_postfix_on_ultimate_edition = "application_name_postfix_on_ultimate_edition";

        /// <summary>
        /// 应用程序默认主题
        /// </summary>
        public const String default_theme_id = "default_theme_id";

        /// <summary>
        /// 登录窗口主色温暖的颜色，比较深，登录窗口上半部分的颜色
        /// </summary>
        public const String client_platform_login_window_main_color_dark = "client_platform_login_window_main_color_dark";

        /// <summary>
        /// 登录窗口配色比较清新浅色的给标题文字使用register_main_color_light
        /// </summary>
        public const String client_platform_login_window_main_color_light = "client_platform_login_window_main_color_light";

        /// <summary>
        /// 登录窗口背景除去主色和副主色设置的颜色（按钮的颜色等）
        /// </summary>
        public const String client_platform_login_window_button_color = "client_platform_login_window_button_color";

        /// <summary>
        /// 在客户端更新的时候，是否清空在"我的文档"文件夹下创建的工底表所在的文件夹
        /// </summary>
        public const String delete_leqi_cai_shu_qi_folder = "delete_leqi_cai_shu_qi_folder";

        /// <summary>
        /// 主标题行高（像素）
        /// </summary>
        public const String TableStyle_MainTitleHeight = "TableStyle.MainTitleHeight";

        /// <summary>
        /// 主标题字体大小
        /// </summary>
        public const String TableStyle_TitleStyle_FontSize = "TableStyle_TitleStyle_FontSize";

        /// <summary>
        /// 主标题是否加粗
        /// </summary>
        public const String TableStyle_TitleStyle_Bold = "TableStyle_TitleStyle_Bold";

        /// <summary>
        /// 主标题字体颜色
        /// </summary>
        public const String TableStyle_TitleStyle_FontColor = "TableStyle_TitleStyle_FontColor";

        /// <summary>
        /// 主标题字体名称
        /// </summary>
        public const String TableStyle_TitleStyle_FontFamily = "TableStyle_TitleStyle_FontFamily";

        /// <summary>
        /// 副标题行高（像素）
        /// </summary>
        public const String TableStyle_SubTitleHeight = "TableStyle_SubTitleHeight ";

        /// <summary>
        /// 副标题字体大小
        /// </summary>
        public const String TableStyle_SubTitleStyle_FontSize = "TableStyle_SubTitleStyle_FontSize";

        /// <summary>
        /// 副标题是否加粗
        /// </summary>
        public const String TableStyle_SubTitleStyle_Bold = "TableStyle_SubTitleStyle_Bold";

        /// <summary>
        /// 副标题字体颜色
        /// </summary>
        public const String TableStyle_SubTitleStyle_FontColor = "TableStyle_SubTitleStyle_FontColor";

        /// <summary>
        /// 副标题字体名称
        /// </summary>
        public const String TableStyle_SubTitleStyle_FontFamily = "TableStyle_SubTitleStyle_FontFamily";

        /// <summary>
        /// 表格数据行行高（像素）
        /// </summary>
        public const String TableStyle_TableRowHeight = "TableStyle_TableRowHeight";

        /// <summary>
        /// 表格数据字体大小
        /// </summary>
        public const String TableStyle_FontStyle_FontSize = "TableStyle_FontStyle_FontSize";

        /// <summary>
        /// 表格数据字体是否加粗
        /// </summary>
        public const String TableStyle_FontStyle_Bold = "TableStyle_FontStyle_Bold";

        /// <summary>
        /// 表格数据字体颜色
        /// </summary>
        public const String TableStyle_FontStyle_FontColor = "TableStyle_FontStyle_FontColor";

        /// <summary>
        /// 表格数据字体名称
        /// </summary>
        public const String TableStyle_FontStyle_FontFamily = "TableStyle_FontStyle_FontFamily";

        /// <summary>
        /// 客户端平台应用程序名称
        /// </summary>
        public const String ConstString_DisplayFormat_AppName = "ConstString_DisplayFormat_AppName";

        /// <summary>
        /// 公司设置页面中被审计单位的部分的名称
        /// </summary>
        public const String ConstString_DisplayName_Auditee = "ConstString_DisplayName_Auditee";

        /// <summary>
        /// 表底信息中的居中文字的部分
        /// </summary>
        public const String ConstString_DisplayName_TableNote = "ConstString_DisplayName_TableNote";

        /// <summary>
        /// 公司设置页面中项目部分的名称
        /// </summary>
        public const String ConstString_DisplayName_Project = "ConstString_DisplayName_Project";

        /// <summary>
        /// 负责人
        /// </summary>
        public const String ConstString_DisplayName_Manager = "ConstString_DisplayName_Manager";

        /// <summary>
        /// 担当人
        /// </summary>
        public const String ConstString_DisplayName_Assistant = "ConstString_DisplayName_Assistant";

        /// <summary>
        /// 表格模板
        /// </summary>
        public const String ConstString_DisplayName_Template = "ConstString_DisplayName_Template";

        /// <summary>
        /// 选择表格模板
        /// </summary>
        public const String ConstString_DisplayName_SelectTemplate = "ConstString_DisplayName_SelectTemplate";

        /// <summary>
        /// 不使用表格模板
        /// </summary>
        public const String ConstString_DisplayName_NotUseTemplate = "ConstString_DisplayName_NotUseTemplate";

        /// <summary>
        /// 系统中没有凭证表功能
        /// </summary>
        public const String enable_ledger = "enable_ledger";

        /// <summary>
        /// 创建新表格的时候副标题默认的缺省行数
        /// </summary>
        public const string sub_title_default_rows = "sub_title_default_rows";

        /// <summary>
        /// 是否显示表格合并设置中的配置
        /// </summary>
        public const string show_consolidate_setting = "show_consolidate_setting";

        /// <summary>
        /// 新建表格模式下要求从系统模板里选择表格模板（而不是从手动添加的表格模板里选择）
        /// </summary>
        public const string only_select_system_template = "only_select_system_template";

        /// <summary>
        /// 系统收费模式下按项目进行，这样的话启动的时候要判断是不是收费项目是就收费，不是就不收费
        /// </summary>
        public const string is_pay_by_project = "is_pay_by_project";

        /// <summary>
        /// 系统模板磁贴上是否显示收费的图标
        /// </summary>
        public const string show_system_template_tile_pay_status = "show_system_template_tile_pay_status";

        /// <summary>
        /// 项目磁贴上是否显示收费的图标
        /// </summary>
        public const string show_project_tile_pay_status = "show_project_tile_pay_status";

        /// <summary>
        /// 帮助中心按钮是否可见
        /// </summary>
        public const string show_help_center_button = "show_help_center_button";

        /// <summary>
        /// 帮助中心主页的链接
        /// </summary>
        public const string help_center_home_page_url = "help_center_home_page_url";

        /// <summary>
        /// 帮助中心索引页面的链接
        /// </summary>
        public const string help_center_index_page_url = "help_center_index_page_url";

        /// <summary>
        /// 表格右侧的功能区中的凭证图标按钮是否可见
        /// </summary>
        public const string table_right_menu_bar_show_design_ticket_button = "table_right_menu_bar_show_design_ticket_button";

        /// <summary>
        /// 标准版是否显示授权到期时间
        /// </summary>
        public const string show_expired_date_on_standard_edition = "show_expired_date_on_standard_edition";

        /// <summary>
        /// 标准版在起始主窗口中的授权名称
        /// </summary>
        public const string license_display_name_on_standard_edition = "license_display_name_on_standard_edition";

        /// <summary>
        /// 专业旗舰在起始主窗口中的授权名称
        /// </summary>
        public const string license_display_name_on_professional_edition = "license_display_name_on_professional_edition";

        /// <summary>
        /// 旗舰旗舰在起始主窗口中的授权名称
        /// </summary>
        public const string license_display_name_on_ultimate_edition = "license_display_name_on_ultimate_edition";

        /// <summary>
        /// 表格模板磁贴右上角带一个缩小的表格图标
        /// </summary>
        public const string template_tile_show_right_top_image = "template_tile_show_right_top_image";

        /// <summary>
        /// 标准版本是否显示共享工程文件的按钮
        /// </summary>
        public const string show_share_project_button_on_standard_edition = "show_share_project_button_on_standard_edition";

        /// <summary>
        /// 专业版本是否显示共享工程文件的按钮
        /// </summary>
        public const string show_share_project_button_on_professional_edition = "show_share_project_button_on_professional_edition";

        /// <summary>
        /// 旗舰版本是否显示共享工程文件的按钮
        /// </summary>
        public const string show_share_project_button_on_ultimate_edition = "show_share_project_button_on_ultimate_edition";

        /// <summary>
        /// 标准版显示空的表格模板磁贴
        /// </summary>
        public const string show_empty_template_tile_on_standard_edition = "show_empty_template_tile_on_standard_edition";

        /// <summary>
        /// 专业版显示空的表格模板磁贴
        /// </summary>
        public const string show_empty_template_tile_on_professional_edition = "show_empty_template_tile_on_professional_edition";

        /// <summary>
        /// 旗舰版显示空的表格模板磁贴
        /// </summary>
        public const string show_empty_template_tile_on_ultimate_edition = "show_empty_template_tile_on_ultimate_edition";

        /// <summary>
        /// 标准版显示添加或者删除附表的按钮
        /// </summary>
        public const string show_add_or_delete_file_button_on_standard_edition = "show_add_or_delete_file_button_on_standard_edition";

        /// <summary>
        /// 专业版显示添加或者删除附表的按钮
        /// </summary>
        public const string show_add_or_delete_file_button_on_professional_edition = "show_add_or_delete_file_button_on_professional_edition";

        /// <summary>
        /// 旗舰版显示添加或者删除附表的按钮
        /// </summary>
        public const string show_add_or_delete_file_button_on_ultimate_edition = "show_add_or_delete_file_button_on_ultimate_edition";

        /// <summary>
        /// 标准版显示添加项目的按钮
        /// </summary>
        public const string show_add_project_button_on_standard_edition = "show_add_project_button_on_standard_edition";

        /// <summary>
        /// 专业版显示添加项目的按钮
        /// </summary>
        public const string show_add_project_button_on_professional_edition = "show_add_project_button_on_professional_edition";

        /// <summary>
        /// 旗舰版显示添加项目的按钮
        /// </summary>
        public const string show_add_project_button_on_ultimate_edition = "show_add_project_button_on_ultimate_edition";

        /// <summary>
        /// 标准版提供复制项目的按钮
        /// </summary>
        public const string show_duplicate_project_button_on_standard_edition = "show_duplicate_project_button_on_standard_edition";

        /// <summary>
        /// 专业版提供复制项目的按钮
        /// </summary>
        public const string show_duplicate_project_button_on_professional_edition = "show_duplicate_project_button_on_professional_edition";

        /// <summary>
        /// 旗舰版提供复制项目的按钮
        /// </summary>
        public const string show_duplicate_project_button_on_ultimate_edition = "show_duplicate_project_button_on_ultimate_edition";

        /// <summary>
        /// 服务QQ号码
        /// </summary>
        public const string qq_number = "qq_number";

        /// <summary>
        /// 免费的项目最大表格行数4000
        /// </summary>
        public const string free_project_max_table_rows = "free_project_max_table_rows";

        /// <summary>
        /// 标准版项目最大表格行数20000
        /// </summary>
        public const string standard_edition_max_table_rows = "standard_edition_max_table_rows";

        /// <summary>
        /// 专业版项目最大表格行数100000
        /// </summary>
        public const string professional_edition_max_table_rows = "professional_edition_max_table_rows";


        /// <summary>
        /// 标准版下打印的时候是否将把对比结果批量保存到对比报告Excel文件中的表格 true时显示水印，false则不显示水印
        /// </summary>
        public const String print_water_mark_on_standard_edition = "print_water_mark_on_standard_edition";

        /// <summary>
        /// 数据对比分析窗口数据粘贴的时候，标准版中，粘贴的最大行数
        /// </summary>
        public const string max_pasted_table_rows_on_standard_edition = "max_pasted_table_rows_on_standard_edition";

        /// <summary>
        /// 数据对比分析窗口数据粘贴的时候，专业版中，粘贴的最大行数
        /// </summary>
        public const string max_pasted_table_rows_on_professional_edition = "max_pasted_table_rows_on_professional_edition";

        /// <summary>
        /// 标准版软件中支持一次批量导出表格的Excel
        /// </summary>
        public const string allow_batch_export_on_standard_edition = "allow_batch_export_on_standard_edition";

        /// <summary>
        /// 专业版以及更高版本下支持一次批量导出表格的Excel
        /// </summary>
        public const string allow_batch_export_on_professional_edition = "allow_batch_export_on_professional_edition";

        /// <summary>
        /// 标准版软件中支持一次批量打印格表
        /// </summary>
        public const string allow_batch_print_on_standard_edition = "allow_batch_print_on_standard_edition";

        /// <summary>
        /// 专业版以及更高版本下支持一次批量打印格表
        /// </summary>
        public const string allow_batch_print_on_professional_edition = "allow_batch_print_on_professional_edition";

        /// <summary>
        /// 标准版中支持增加表格列（调整表格样式结构）
        /// </summary>
        public const string allow_add_col_on_standard_edition = "allow_add_col_on_standard_edition";

        /// <summary>
        /// 专业版中支持增加表格列（调整表格样式结构）
        /// </summary>
        public const string allow_add_col_on_professional_edition = "allow_add_col_on_professional_edition";

        /// <summary>
        /// 标准版中支持修改表格列（调整表格样式结构）
        /// </summary>
        public const string allow_modify_table_struct_on_standard_edition = "allow_modify_table_struct_on_standard_edition";

        /// <summary>
        /// 专业版中支持修改表格列（调整表格样式结构）
        /// </summary>
        public const string allow_modify_table_struct_on_professional_edition = "allow_modify_table_struct_on_professional_edition";

        /// <summary>
        /// 标准版中支持修改底稿计算公式
        /// </summary>
        public const string allow_edit_formula_on_standard_edition = "allow_edit_formula_on_standard_edition";

        /// <summary>
        /// 专业版中支持修改底稿计算公式
        /// </summary>
        public const string allow_edit_formula_on_professional_edition = "allow_edit_formula_on_professional_edition";

        /// <summary>
        /// 标准版中支持关联凭证表
        /// </summary>
        public const string allow_design_ticket_on_standard_edition = "allow_design_ticket_on_standard_edition";

        /// <summary>
        /// 专业版中支持关联凭证表
        /// </summary>
        public const string allow_design_ticket_on_professional_edition = "allow_design_ticket_on_professional_edition";

        /// <summary>
        /// 标准版中支持添加折线图配置
        /// </summary>
        public const string allow_edit_chart_on_standard_edition = "allow_edit_chart_on_standard_edition";

        /// <summary>
        /// 专业版中支持添加折线图配置
        /// </summary>
        public const string allow_edit_chart_on_professional_edition = "allow_edit_chart_on_professional_edition";


    }
}
