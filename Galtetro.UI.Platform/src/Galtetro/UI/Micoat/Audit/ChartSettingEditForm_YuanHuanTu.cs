/*
 * Settings form for a ChartCard_YuanHuanTu card that reuses the pie chart form's layout,
 * population and validation, and adds no behavior of its own.
 */
using Galtetro.Model;
using Galtetro.UI.Platform;

namespace Galtetro.UI.Micoat.Audit
{
    public class ChartSettingEditForm_YuanHuanTu : ChartSettingEditForm_PieChart
    {
        #region 构造方法
        public ChartSettingEditForm_YuanHuanTu(ChartCard_YuanHuanTu setting, ChartEditor owner)
            : base(setting, owner)
        {
        }
        #endregion

        protected override void BeforeInitPreviewControlData()
        {
            base.BeforeInitPreviewControlData();
        }
    }
}
