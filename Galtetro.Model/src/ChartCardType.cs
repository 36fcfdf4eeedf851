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
        ZuHeTu,

        // The names the chart editor's panel factory uses for the same types.
        zhexiantu = ZheXianTu,
        pinghuazhexiantu = PingHuaZheXianTu,
        zhuxingtu = ZhuXingTu,
        duijiZhuXingTu = DuiJiZhuXingTu,
        tiaoXingTu = TiaoXingTu,
        duijiTiaoXingTu = DuiJiTiaoXingTu,
        bingtu = BingTu,
        yuanhuantu = YuanHuanTu,
        annniuzu = AnNiuZu,
        liebiaokuang = LieBiaoKuang,
        jindutiao = JinDuHuan,
        zhibiaoka = ZhiBiaoKa,
        zhuhetuchart = ZuHeTu,

        // The names the chart editor's source-table tracing uses for the same types.
        ListJui = LieBiaoKuang,
        ButtonGroup = AnNiuZu,

        // The names the chart editor's menus use for the same types.
        柱形图 = ZhuXingTu,
        堆积柱形图 = DuiJiZhuXingTu,
        折线图 = ZheXianTu,
        平滑折线图 = PingHuaZheXianTu,
        条形图 = TiaoXingTu,
        堆积条形图 = DuiJiTiaoXingTu,
        组合图 = ZuHeTu,
        饼图 = BingTu,
        圆环图 = YuanHuanTu,
        选项钮组 = AnNiuZu,
        列表框 = LieBiaoKuang,

        // Types the menus and the editor name that no card is made of.
        点线图 = 100,
        甘特图,
        瀑布图,
        雷达图,
        面积图,
        散点图,
        Photo,
        PhotoWall,
        RoundLeftDisplay,
        BarH2,
        DualDataList,
        Table_JuniorColumn_Senior_Row,
        Table_SeniorColumn_Junior_Row,
        TwowayIntersectDataTable,
        TwowayTriangleDataTable,
        DetailDataTable,
        DetailStaticTable_HoldOneTable
    }
}
