namespace Galtetro.Model
{
    /// <summary>
    /// Whether a pie chart is drawn full (饼图) or as a ring (圆环图).
    /// </summary>
    public enum PieChartRenderType
    {
        Pie,
        YuanHuanTu
    }
}
