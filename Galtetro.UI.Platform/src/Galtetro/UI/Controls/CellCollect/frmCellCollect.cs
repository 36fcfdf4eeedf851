using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galtetro.Model;

namespace Galtetro.UI.Controls.CellCollect
{
    /// <summary>
    /// Sets the collection formula of one cell: the ledger report, account and amount of each
    /// term, each added or subtracted. The amounts are on the finance server, which is not
    /// rebuilt here, so the dialog gives no Value (the cell keeps its value) and only the formula
    /// is saved.
    /// </summary>
    public class frmCellCollect : Form
    {
        private readonly List<CollectCell> _terms = new List<CollectCell>();
        private readonly ListBox _list = new ListBox { Left = 12, Top = 76, Width = 456, Height = 160 };
        private readonly ComboBox _operate = Combo(12, typeof(CollectCell.OperateEnum), 50);
        private readonly ComboBox _object = Combo(68, typeof(CollectObjectEnum), 110);
        private readonly TextBox _subject = new TextBox { Left = 184, Top = 40, Width = 110 };
        private readonly ComboBox _amount = Combo(300, typeof(AmountEnum), 110);
        private readonly Label _caption = new Label { Left = 12, Top = 14, AutoSize = true };

        public frmCellCollect(Ledger ledger, Table table, int? auditYear, Form owner)
        {
            Owner = owner;
            Text = "单元格采账设置";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(480, 290);
            _caption.Tag = "表格“" + table.TreeNode?.Name + "”，审计年度 " + auditYear + "，";
            var add = new Button { Text = "添加", Left = 416, Top = 38, Width = 52 };
            add.Click += (s, e) =>
            {
                if (string.IsNullOrWhiteSpace(_subject.Text))
                    return;
                _terms.Add(new CollectCell
                {
                    Operate = (CollectCell.OperateEnum)_operate.SelectedItem,
                    Object = (CollectObjectEnum)_object.SelectedItem,
                    Subject = _subject.Text.Trim(),
                    Amount = (AmountEnum)_amount.SelectedItem
                });
                ShowTerms();
            };
            var remove = new Button { Text = "删除所选项", Left = 12, Top = 250, Width = 90 };
            remove.Click += (s, e) =>
            {
                if (_list.SelectedIndex < 0)
                    return;
                _terms.RemoveAt(_list.SelectedIndex);
                ShowTerms();
            };
            var ok = new Button { Text = "确定", Left = 312, Top = 250, Width = 75, DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "取消", Left = 393, Top = 250, Width = 75, DialogResult = DialogResult.Cancel };
            // The server that holds the ledger's amounts is not rebuilt: the dialog says so.
            var offline = new Label { Text = "离线：只保存采账公式，单元格的值不变。", Left = 108, Top = 255, AutoSize = true, ForeColor = Color.Gray };
            Controls.AddRange(new Control[] { offline, _caption, _operate, _object, _subject, _amount, add, _list, remove, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private static ComboBox Combo(int left, Type enumType, int width)
        {
            var combo = new ComboBox { Left = left, Top = 40, Width = width, DropDownStyle = ComboBoxStyle.DropDownList };
            foreach (var v in Enum.GetValues(enumType))
                combo.Items.Add(v);
            combo.SelectedIndex = 0;
            return combo;
        }

        public int Row { get; set; }

        public int Column { get; set; }

        /// <summary>
        /// The value collected for the cell; null, as the ledger's amounts cannot be read here.
        /// </summary>
        public object Value => null;

        public string Formula => CollectCell.ToFormula(_terms);

        public void LoadFormula(string formula)
        {
            _terms.Clear();
            _terms.AddRange(CollectCell.Parse(formula));
        }

        private void ShowTerms()
        {
            _list.Items.Clear();
            foreach (var t in _terms)
                _list.Items.Add(t.ToString());
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            _caption.Text = _caption.Tag + "第 " + (Row + 1) + " 行第 " + (Column + 1) + " 列";
            ShowTerms();
        }
    }
}
