/*
 * Tooltip texts are held as read-only static properties, each getter returning one fixed string
 * literal. Nothing is read from a resource file or chosen by culture, so changing a tip means
 * editing its literal here.
 */
namespace Galtetro.UI.Controls.Properties
{
    /// <summary>
    /// Tooltip texts of the ribbon commands and editor buttons.
    /// </summary>
    public static class TipResource
    {
        /// <summary>
        /// Callers read a tip by its property name, so renaming a property breaks them, while its
        /// returned text can change freely.
        /// </summary>
        public static string 全部表校验
        {
            get { return "校验项目中的全部表格"; }
        }

        public static string 上一个错误
        {
            get { return "转到上一个校验错误"; }
        }

        public static string 用户资料按钮
        {
            get { return "查看和修改用户资料"; }
        }

        public static string 密码修改按钮
        {
            get { return "修改登录密码"; }
        }

        /// <summary>
        /// This tip and the next form a forward-and-back pair; keep their wording parallel when
        /// either is edited.
        /// </summary>
        public static string Ribbon菜单_主窗体右上角配置栏_前进
        {
            get { return "前进到下一个打开过的表格"; }
        }

        public static string Ribbon菜单_主窗体右上角配置栏_回退
        {
            get { return "回退到上一个打开过的表格"; }
        }

        public static string 云表格_侧边栏_关联表格
        {
            get { return "与当前表格相关联的表格"; }
        }

        public static string 云表格_填表提示
        {
            get { return "填写本表时的提示"; }
        }

        public static string 云表格_表底签名
        {
            get { return "表底的签名"; }
        }

        public static string 全文刷新按钮
        {
            get { return "刷新文档中的全部表格和公式"; }
        }

        public static string 列对应采数设置按钮
        {
            get { return "设置按列对应的采数"; }
        }

        public static string 单元格采数设置按钮
        {
            get { return "设置单元格的采数"; }
        }

        public static string 底稿说明
        {
            get { return "底稿的说明"; }
        }

        public static string 引用表格按钮
        {
            get { return "在文档中引用表格"; }
        }

        public static string 当前文档校验
        {
            get { return "校验当前文档"; }
        }

        public static string 当前表校验
        {
            get { return "校验当前表格"; }
        }

        public static string 当前表运算
        {
            get { return "计算当前表格的公式"; }
        }

        public static string 表格列头
        {
            get { return "表格的列头"; }
        }

        /// <summary>
        /// The tip for 全文刷新按钮 covers refreshing every table and formula in the document; this one
        /// covers refreshing the referenced tables by format, so keep the two distinct.
        /// </summary>
        public static string 表格刷新按钮
        {
            get { return "按格式刷新引用的表格"; }
        }

        public static string 采数填充按钮
        {
            get { return "按采数设置填充数据"; }
        }
    }
}
