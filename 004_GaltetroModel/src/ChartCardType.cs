namespace Galtetro.Model
{
    /// <summary>
    /// The kinds of chart a dashboard page holds.
    /// </summary>
    public enum ChartCardType
    {
        ZheXianTu,
        PingHuaZheXianTu,
        ZhuXingTu,
        DuiJiZhuXingTu,
        TiaoXingTu,
        DuiJiTiaoXingTu,
        BingTu,
        YuanHuanTu,
        LieBiaoKuang,
        AnNiuZu,
        WenBenKuang,
        ZhiBiaoKa,
        JinDuHuan,
        ZuHeTu
    }
}
