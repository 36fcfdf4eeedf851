namespace Galtetro.Model
{
    /// <summary>
    /// The texts printed in the header and footer of each page.
    /// </summary>
    public class PageSetupWaterMark
    {
        /// <summary>
        /// One band of header or footer texts: left, centre and right, in one font.
        /// </summary>
        public class WaterMarkSetting
        {
            public string LeftText { get; set; }
            public string CenterText { get; set; }
            public string RightText { get; set; }
            public string FontName { get; set; } = "宋体";
            public float Height { get; set; } = 10;
        }

        public WaterMarkSetting Header { get; set; } = new WaterMarkSetting();

        public WaterMarkSetting Footer { get; set; } = new WaterMarkSetting();
    }
}
