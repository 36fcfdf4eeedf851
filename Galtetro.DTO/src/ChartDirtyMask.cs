/*
 * Packs chart dirty flags into one 32-bit value that round-trips through the int constructor and
 * ToInt.
 */
using System.Collections.Specialized;

namespace Galtetro.DTO
{
    public struct ChartDirtyMask
    {
        BitVector32 _mask;

        /// <summary>
        /// CreateMask() yields 1 and CreateMask(1) yields 2, so these flags are bit values 1 and 2.
        /// </summary>
        static readonly int CHARTDIRTY_SETTING = BitVector32.CreateMask();
        static readonly int CHARTDIRTY_PAGEORDER = BitVector32.CreateMask(CHARTDIRTY_SETTING);

        public ChartDirtyMask(int i)
        {
            _mask = new BitVector32(i);
        }

        public int ToInt()
        {
            return _mask.Data;
        }


        public bool AnySet()
        {
            return this.ToInt() != 0;
        }


        public bool AnySetExceptPageOrder()
        {
            int bits = this.ToInt();
            // Any other set bit still counts, including bits with no named flag that came in
            // through the constructor; e.g. 2 gives false, 3 gives true.
            int exceptPageOrderMask = ~CHARTDIRTY_PAGEORDER;

            return (bits & exceptPageOrderMask) != 0;
        }


        public bool IsSettingDirty
        {
            get { return _mask[CHARTDIRTY_SETTING]; }
            set { _mask[CHARTDIRTY_SETTING] = value; }
        }

        public bool IsPageOrderDirty
        {
            get { return _mask[CHARTDIRTY_PAGEORDER]; }
            set { _mask[CHARTDIRTY_PAGEORDER] = value; }
        }
    }
}
