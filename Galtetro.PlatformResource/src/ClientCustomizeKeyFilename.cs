/*
 * Holds, as string constants in one static class, the names of the customization files: a data
 * file, a settings file, a version file and icons at the top level, plus PNG images in an image
 * subfolder.
 */
namespace Galtetro.PlatformResource
{
    /// <summary>
    /// Being const, each value is compiled into every assembly that references it, so a changed
    /// name reaches callers only after they are rebuilt.
    /// </summary>
    public static class ClientCustomizeKeyFileName
    {
        public const string CustomizeDataFile = "ClientCustomize.dat";
        public const string SetingIni = "setting.ini";
        public const string Version = "version.txt";
        public const string ApplicationIcon = "Application.ico";
        public const string UninstallIcon = "Uninstall.ico";

        public const string TeamType = "team_type.txt";

        /// <summary>
        /// The verbatim strings keep the backslash literal, so each image path is relative and
        /// resolves into the image subfolder of whatever folder it is combined with.
        /// </summary>
        public const string Image_LoginFormBackground = @"image\login_form_bg.png";
        public const string Image_LoginFormIcon = @"image\login_form_icon.png";

        public const string Image_RegisterFormBackground = @"image\register_form_bg.png";
        public const string Image_RegisterFormIcon = @"image\register_form_icon.png";

        public const string Image_TeamIcon = @"image\team_icon.png";

        public const string Image_CurrentProjectIcon = @"image\current_project_icon.png";

        public const string Image_CurrentSystemTemplateIcon = @"image\current_system_template_icon.png";

        public const string Image_CurrentCustomTemplateIcon = @"image\current_custom_template_icon.png";

        public const string Image_ProjectTileIcon = @"image\project_tile_icon.png";

        public const string Image_SystemTemplateTileIcon = @"image\system_template_tile_icon.png";

        public const string Image_VipSystemTemplateTileIcon = @"image\vip_system_template_tile_icon.png";

        public const string Image_CustomTemplateTileIcon = @"image\custom_template_tile_icon.png";

        public const string Image_UseEmptyTemplateTileIcon = @"image\use_empty_template_tile_icon.png";

        /// <summary>
        /// These two corner-icon paths share one prefix and differ only in their _payed or _unpay
        /// file suffix.
        /// </summary>
        public const string Image_TemplateTileCornerIcon_Payed = @"image\template_tile_corner_icon_payed.png";
        public const string Image_TemplateTileCornerIcon_UnPay = @"image\template_tile_corner_icon_unpay.png";
    }
}
