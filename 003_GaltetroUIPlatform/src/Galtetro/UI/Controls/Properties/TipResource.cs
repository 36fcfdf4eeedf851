namespace Galtetro.UI.Controls.Properties
{
    /// <summary>
    /// Tooltip texts of the ribbon commands.
    /// </summary>
    public static class TipResource
    {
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
    }
}
