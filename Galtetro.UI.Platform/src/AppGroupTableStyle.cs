/*
 * Builds the table-style group: the constructor adds five commands to Commands, TableStyle0
 * through TableStyle3 and then TableStyleNoLine, in that order, and Text returns the caption 表格样式.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 表格样式类命令组（B04 项卡一·格式屏左上）。
    /// </summary>
    public class AppGroupTableStyle : AppCommandGroup
    {
        public AppGroupTableStyle()
        {
            this.Commands.Add(AppCommands.TableStyle0);
            this.Commands.Add(AppCommands.TableStyle1);
            this.Commands.Add(AppCommands.TableStyle2);
            this.Commands.Add(AppCommands.TableStyle3);
            this.Commands.Add(AppCommands.TableStyleNoLine);
        }

        public override string Text
        {
            get { return "表格样式"; }
        }
    }
}
