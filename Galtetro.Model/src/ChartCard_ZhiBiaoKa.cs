namespace Galtetro.Model
{
    /// <summary>
    /// KPI card (指标卡): a main text and a secondary text, each given by a formula.
    /// </summary>
    public class ChartCard_ZhiBiaoKa : ChartCard
    {
        public string MainTextFormula { get; set; }

        public string SecondrayTextFormula { get; set; }
    }
}
