namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The shared command instances: a command placed in a group, or set by an editor, is always
    /// the one instance here.
    /// </summary>
    public static class AppCommands
    {
        public static AppCommandUserInfo UserInfo { get; } = new AppCommandUserInfo();

        public static AppCommandChangePassword ChangePassword { get; } = new AppCommandChangePassword();

        public static AppCommandValidateCurrentTable ValidateCurrentTable { get; } = new AppCommandValidateCurrentTable();

        public static AppCommandValidateAllTables ValidateAllTables { get; } = new AppCommandValidateAllTables();

        public static AppCommandPreviousError PreviousError { get; } = new AppCommandPreviousError();

        public static AppCommandNextError NextError { get; } = new AppCommandNextError();

        public static AppCommandTitleIncreaseRowHeight TitleIncreaseRowHeight { get; } = new AppCommandTitleIncreaseRowHeight();

        public static AppCommandTitleDecreaseRowHeight TitleDecreaseRowHeight { get; } = new AppCommandTitleDecreaseRowHeight();

        public static AppCommandTitleUnifyRowHeight TitleUnifyRowHeight { get; } = new AppCommandTitleUnifyRowHeight();
    }
}
