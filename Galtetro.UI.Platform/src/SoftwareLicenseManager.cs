/*
 * Each method returns a constant, so callers get the same answer on every call and in any order.
 * The only side effect is the optional message in the row and column checks, which both go through
 * Refuse with their own text.
 */
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The licence check. No licence is installed here, so every check refuses: nothing is
    /// allowed, every limit counts as reached and no rows may be added by a paste.
    /// </summary>
    public static class SoftwareLicenseManager
    {
        public static bool IsAllowModifyTableStruct()
        {
            return false;
        }

        public static bool IsAllowDesignTicket()
        {
            return false;
        }

        public static bool IsAllowEditFormula()
        {
            return false;
        }

        public static bool IsAllowEditChart()
        {
            return false;
        }

        /// <summary>
        /// With showMessage false the check stays silent, and with true it also tells the user why
        /// the rows are refused.
        /// </summary>
        public static bool IsAllowAddTableRows(bool showMessage)
        {
            return Refuse(showMessage, "没有软件许可，不能添加行。");
        }

        public static bool IsAllowAddColumn(bool showMessage)
        {
            return Refuse(showMessage, "没有软件许可，不能添加列。");
        }

        // 拒绝，并在调用方要求时说明原因。
        private static bool Refuse(bool showMessage, string message)
        {
            // The message is shown under the licence caption, and the result is false whether or
            // not it is shown.
            if (showMessage)
                Galtetro.UI.Controls.MessageBox.Show(System.Windows.Forms.MessageBoxIcon.Information, message, caption: "软件许可");
            return false;
        }

        public static bool IsShowHelpDocumentButton()
        {
            return false;
        }

        /// <summary>
        /// The limit checks read true as limit reached, the opposite sense of the Allow checks, so
        /// a caller proceeds only on false.
        /// </summary>
        public static bool IsConsolidateOutOfLicenseLimit()
        {
            return true;
        }

        public static bool IsAddFileOutOfLicenseLimit()
        {
            return true;
        }

        public static bool IsProjectHierarchyTreeNodesCountOutOfLimit(Project project)
        {
            return true;
        }

        public static bool IsTableRowsCountOutOfLicenseLimit(Table table, int addedRows)
        {
            return true;
        }

        public static bool IsTableColsCountOutOfLicenseLimit(Table table, int addedColumns)
        {
            return true;
        }

        public static bool IsTableRowsAndColsOutOfLicenseLimit(int rows, int columns)
        {
            return true;
        }

        /// <summary>
        /// The result is how many of wantedRows a paste may add; here it is 0 for any request.
        /// </summary>
        public static int GetCurrentLicenseAllowPasteTableRowsCount(int wantedRows)
        {
            return 0;
        }
    }
}
