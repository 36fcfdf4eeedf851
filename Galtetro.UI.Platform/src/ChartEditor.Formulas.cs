/*
 * Turns chart formulas into values and display text for the chart editor, and looks up chart cards
 * and panels by name or guid. Each evaluation builds a new environment from the current project,
 * user and chart. Panels receive callbacks into this editor when refreshed, so their data source
 * formulas are evaluated here. Selected values in button-group and list panels feed back into
 * formulas as chart inputs. Display strings typed by the user are converted to stored formulas and
 * test-evaluated, with errors shown in message boxes. Formula-editing actions are forwarded to the
 * open chart setting editor, and the toolbar is hidden in full screen.
 */
using Galtetro.Model;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform.Properties;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MessageBox = Galtetro.UI.Controls.MessageBox;

namespace Galtetro.UI.Platform
{
    public partial class ChartEditor : Galtetro.UI.Controls.ISetTheme
    {
        /// <summary>
        /// Created once from the embedded resource bytes when the class is first used, and shared
        /// by every editor instance.
        /// </summary>
        private static Cursor _curDraggingPosition = new Cursor(new System.IO.MemoryStream(global::Galtetro.UI.Platform.Properties.Resources.chartPanelDraggingHand));
        /// <summary>
        /// Targets that are not ChartPanelBase are ignored. The card is changed in place: it takes
        /// the editor's style id and the palette's panel background before the panel is populated
        /// from it.
        /// </summary>
        protected void RefreshChartPanelControl(Control target, ChartCard chartSetting, bool isNeedReSize = true)
        {
            var chartPanel = target as ChartPanelBase;
            if (chartPanel == null)
                return;
            // The palette comes from the editor's chart style, so every panel refreshed here uses
            // the same colors whatever style id the card held before.
            ChartStyleManager.ChartStyleColorPalette colorSetting = ChartStyleManager.GetNotNullChartStyleSetting(this.Chart.ChartStyleId).ColorPalette;
            chartSetting.ChartStyleId = Chart.ChartStyleId;
            chartSetting.PanelBackColor = colorSetting.ChartPanelBackgroundColor;
            // Suspend and resume both test the same flag, so main-panel layout is suspended only
            // when the matching ResumeLayout in finally will run.
            if (_isNeedRefreshMainPanelOnRefreshChartPanel)
                _mainPanel.SuspendLayout();
            try
            {
                // Drawing stays suspended while properties are assigned, and finally resumes it
                // even if Populdate throws.
                chartPanel.SuspendDrawing();
                // The callbacks are set again on every refresh, so the panel evaluates its
                // formulas and fill info against this editor's environment.
                chartPanel.ChartDataSourceValueEvalCallback = ChartDataSourceValueEvalHandle;
                chartPanel.GetFormulaFillInfoCallback = GetChartFormulaFillInfoHandle;
                chartPanel.BackColor = _mainPanel.BackColor;
                chartPanel.ChartPanelColor = chartSetting.PanelBackColor;
                
                chartPanel.BorderColor = colorSetting.ChartPanelBorderColor;
                chartPanel.HotOverBorderColor = colorSetting.ChartPanelHotOverBorderColor;
                
                // Passing false keeps the panel's current bounds. Otherwise position is recomputed
                // from the card, relative to the main panel's scroll offset.
                if (isNeedReSize)
                    chartPanel.ReCalculatePostionAndSize(_mainPanel.AutoScrollPosition, chartSetting);
                chartPanel.Populdate(chartSetting);
                chartPanel.Invalidate();
            }
            catch (Exception ex)
            {
                // Rendering errors are logged and swallowed, so one failing panel does not stop
                // the refresh of others.
                LogWriter.Log(ex, "图表渲染异常");
            }
            finally
            {
                if (_isNeedRefreshMainPanelOnRefreshChartPanel)
                    _mainPanel.ResumeLayout(true);
                chartPanel.ResumeDrawing();
            }
        }

        /// <summary>
        /// A new environment is built on every call and reads Project.Current and User.Current at
        /// that moment. It is set up as a chart context, not a table or ticket context, and the
        /// tree node is null when Chart is null.
        /// </summary>
        private FormulaEvaluationEnvironment GetEvalEnv()
        {
            var resolver = new FormulaReferenceModelResolver(Galtetro.Model.Project.Current);
            var env = new FormulaEvaluationEnvironment
            {
                Resolver = resolver,
                HostTable = null,
                RefManager = Galtetro.Model.Project.Current.DataReferenceManager,
                IsInTicketEnvironment = false,
                IsFormulaComeFromTable = false,
                TicketCellRefTableRow = null,
                CurrentUserId = Galtetro.Model.User.Current.Id,
                GetChartInputValueCallback = GetChartInputValueHandle,
                RefEvalContext = new DataReferenceEvaluationContext
                {
                    Project = Galtetro.Model.Project.Current,
                    CurrentTreeNode = Chart?.TreeNode
                }
            };
            return env;
        }

        /// <summary>
        /// Resolves a chart input reference to the value selected in the named panel. Only
        /// button-group and list panels yield values. An empty name, an unknown panel, another
        /// panel type or no selection all give an empty string operand.
        /// </summary>
        private Operand GetChartInputValueHandle(string chartName)
        {
            if (string.IsNullOrEmpty(chartName))
                return (Operand)string.Empty;
            // The name match is case-insensitive, so "Filter" and "filter" find the same panel.
            ChartPanelBase chartPanel = GetChartPanelByChartElementName(chartName);
            if (chartPanel == null)
                return (Operand)string.Empty;
            if (chartPanel is ChartPanel_ButtonGroup buttonChartPanel)
            {
                var item = buttonChartPanel.ButtonRenderControl.SelectedButtonValue;
                if(item != null)
                    return item;
                return (Operand)string.Empty;
            }
            if (chartPanel is ChartPanel_List listPanel)
            {
                var item = listPanel.ListRenderControl.SelectedRowValue;
                if (item != null)
                    return item;
                return (Operand)string.Empty;
            }
            return (Operand)string.Empty;
        }

        /// <summary>
        /// Any evaluation error becomes an empty StringOperand, so panels never see formula
        /// exceptions.
        /// </summary>
        private Operand ChartDataSourceValueEvalHandle(string formula)
        {
            return SafeEvalFormula(formula,GetEvalEnv());
        }

        /// <summary>
        /// An empty formula, or any exception during evaluation, gives a default IsFillFormula.
        /// </summary>
        private IsFillFormula GetChartFormulaFillInfoHandle(string formula)
        {
            try
            {
                if (string.IsNullOrEmpty(formula)) return new IsFillFormula();
                var eval = new FormulaEvaluator(formula) { Env = GetEvalEnv() };
                return eval.IsFill();
            }
            catch (Exception )
            {
                return new IsFillFormula();
            }

        }

        /// <summary>
        /// Unlike SafeEvalFormula, this lets formula exceptions reach the caller, which
        /// ConvertDisplayStringToFormula relies on to report them.
        /// </summary>
        private Operand EvalFormula(string formula,FormulaEvaluationEnvironment env)
        {

            if (string.IsNullOrEmpty(formula)) return (Operand)string.Empty;
            var eval = new FormulaEvaluator(formula) { Env = env };

            return eval.EvaluateOnChart();
        }

        /// <summary>
        /// Catches every exception type, not only formula errors.
        /// </summary>
        private Operand SafeEvalFormula(string formula, FormulaEvaluationEnvironment env)
        {
            try
            {
                return EvalFormula(formula, env);
            }
            catch (Exception )
            {
                return StringOperand.Empty;
            }
        }

        /// <summary>
        /// Blank input counts as valid and leaves innerFormula null. Otherwise the text is
        /// converted by ValidateInputFormula and then evaluated once, so runtime errors such as bad
        /// references are caught before the formula is stored. Each known formula exception type
        /// shows its own message and returns false.
        /// </summary>
        public bool ConvertDisplayStringToFormula(string displayString, out string innerFormula)
        {
            innerFormula = null;
            try
            {
                if (string.IsNullOrWhiteSpace(displayString))
                    return true;

                // ValidateInputFormula has already shown its message on failure, so this step only
                // returns false.
                if (!ValidateInputFormula(displayString, out innerFormula))
                    return false;

                // The result is discarded; this evaluation only checks whether the formula throws.
                EvalFormula(innerFormula, GetEvalEnv());

                return true;
            }
            catch (FormulaParameterCountException)
            {
                MessageBox.Show(MessageBoxIcon.None, "函数参数数量错误", MessageBoxButtons.OK, "", false);
                return false;
            }
            catch (FormulaFunctionNotExistException)
            {
                MessageBox.Show(MessageBoxIcon.None, "函数不存在", MessageBoxButtons.OK, "", false);
                return false;
            }
            catch (FormulaSyntaxException ex)
            {
                MessageBox.Show(MessageBoxIcon.None, "语法错误。\n" + ex.Message, MessageBoxButtons.OK, "", false);
                return false;
            }
            catch (FormulaBadReferenceException)
            {
                MessageBox.Show(MessageBoxIcon.None, "引用不存在", MessageBoxButtons.OK, "", false);
                return false;
            }
            catch (FormulaNotApplicableException excp)
            {
                MessageBox.Show(MessageBoxIcon.None, excp.Message, MessageBoxButtons.OK, "", false);
                return false;
            }
            catch (FormulaBadValueException ex)
            {
                MessageBox.Show(MessageBoxIcon.None, "值范围错误\n" + ex.Message, MessageBoxButtons.OK, "", false);
                return false;
            }
            catch (FormulaTypeMismatchException)
            {
                MessageBox.Show(MessageBoxIcon.None, "参数类型错误", MessageBoxButtons.OK, "", false);
                return false;
            }
            catch (FormulaColumnWildcardNoRowException)
            {
                MessageBox.Show(MessageBoxIcon.None, "公式引用的列没有本表对应的行", MessageBoxButtons.OK, "", false);
                return false;
            }
            catch (Exception ex)
            {
                // Exceptions of other types are logged, then shown with a prefix and their own
                // message.
                LogWriter.Log(ex, null);
                MessageBox.Show(MessageBoxIcon.None, "公式表达式错误: " + ex.Message, MessageBoxButtons.OK, "", false);
                return false;
            }
        }


        /// <summary>
        /// 判断图表名称是否已经被使用，不区分大小写
        /// </summary>
        /// <param name="chartName"></param>
        /// <param name="except">可以忽略的项</param>
        /// <returns></returns>
        public bool IsChartNameRepeat(string chartName, ChartCard except)
        {
            // Returns false when there is no chart, no name or no page on show. Only cards on the
            // shown page are compared, case-insensitively, so "Sales" clashes with "sales".
            if (Chart == null || chartName == null || _inShowingPage == null)
                return false;
            foreach (var card in _inShowingPage.CardList)
            {
                // This is a reference comparison; passing the card being renamed keeps it from
                // clashing with its own name.
                if (card == except)
                    continue;
                var c = card.GetChartName();
                if (c == null)
                    continue;
                if (StringComparer.OrdinalIgnoreCase.Equals(c, chartName))
                    return true;
            }
            return false;
        }



        /// <summary>
        /// 通过名称获得图表元素配置对象.
        /// </summary>
        /// <param name="chartName"></param>
        /// <returns></returns>
        protected ChartCard GetChartElementByName(string chartName)
        {
            // Returns the first card in CardList order whose name matches case-insensitively, or
            // null.
            if (Chart == null || chartName == null || _inShowingPage == null)
                return null;

            foreach (var card in _inShowingPage.CardList)
            {
                var c = card.GetChartName();
                if (c == null)
                    continue;
                if (StringComparer.OrdinalIgnoreCase.Equals(c, chartName))
                    return card;
            }
            return null;
        }

        /// <summary>
        /// Searches the panels that are the keys of _chartDic, not the page's cards, so it does not
        /// need a page on show. Panels without a setting or a name are skipped.
        /// </summary>
        protected ChartPanelBase GetChartPanelByChartElementName(string chartName)
        {
            if (Chart == null || chartName == null)
                return null;

            foreach (var kvp in _chartDic.Keys)
            {
                var c = kvp.ChartSetting;
                if (c == null)
                    continue;
                var name = c.GetChartName();
                if (name == null)
                    continue;
                if (StringComparer.OrdinalIgnoreCase.Equals(name, chartName))
                    return kvp;
            }
            return null;
        }

        /// <summary>
        /// The string == comparison is ordinal and case-sensitive, unlike the name lookups.
        /// </summary>
        protected ChartPanelBase GetChartPanelByChartElementGuid(string chartGuid)
        {
            if (Chart == null || chartGuid == null)
                return null;

            foreach (var kvp in _chartDic.Keys)
            {
                var c = kvp.ChartSetting;
                if (c == null)
                    continue;
                if(c.ChartGuid ==chartGuid)
                    return kvp;
            }
            return null;
        }


        /// <summary>
        /// The reverse of ConvertDisplayStringToFormula. Blank input gives true with an empty
        /// string. A FormulaException returns false silently; any other exception is logged and
        /// then returns false.
        /// </summary>
        public bool ConvertFormulaToDisplayString(string formula, out string displayString)
        {
            displayString = string.Empty;
            try
            {
                if (string.IsNullOrWhiteSpace(formula))
                    return true;
                var env = GetEvalEnv();
                var eval = new FormulaEvaluator(formula) { Env = env };
                displayString =  eval.GetDisplayString(env.Resolver, null);
                return true;
            }
            catch (FormulaException)
            {
                return false;
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex, null);
            }

            // Reached only after a non-formula exception has been logged.
            return false;
        }
        /// <summary>
        /// Blank input gives true with an empty formula. Before converting, it sets the Kind of the
        /// main form's shared formula editor context to ChartValueSource, and that setting stays
        /// after the call.
        /// </summary>
        public bool ValidateInputFormula(string displayString, out string formula)
        {


            formula = string.Empty;

            if (string.IsNullOrWhiteSpace(displayString))
                return true;

            try
            {
                var df = new FormulaDisplay(displayString);
                Program.MainForm.FormulaEditor.Context.Kind = FormulaContextKind.ChartValueSource;
                formula = df.ToFormula(Program.MainForm.FormulaEditor.Context);

                return true;
            }
            catch (FormulaParameterCountException)
            {
                MessageBox.Show(MessageBoxIcon.None, "函数参数数量错误", MessageBoxButtons.OK, "", false);
                return false;
            }
            catch (FormulaFunctionNotExistException)
            {
                MessageBox.Show(MessageBoxIcon.None, "函数不存在", MessageBoxButtons.OK, "", false);
                return false;
            }
            catch (FormulaSyntaxException ex)
            {
                MessageBox.Show(MessageBoxIcon.None, "语法错误。\n" + ex.Message, MessageBoxButtons.OK, "", false);
                return false;
            }
            catch (FormulaBadReferenceException)
            {
                MessageBox.Show(MessageBoxIcon.None, "引用不存在", MessageBoxButtons.OK, "", false);
                return false;
            }
            catch (FormulaNotApplicableException excp)
            {
                MessageBox.Show(MessageBoxIcon.None, excp.Message, MessageBoxButtons.OK, "", false);
                return false;
            }
            catch (FormulaBadValueException ex)
            {
                MessageBox.Show(MessageBoxIcon.None, "值范围错误\n" + ex.Message, MessageBoxButtons.OK, "", false);
                return false;
            }
            catch (FormulaTypeMismatchException)
            {
                MessageBox.Show(MessageBoxIcon.None, "参数类型错误", MessageBoxButtons.OK, "", false);
                return false;
            }
            catch (FormulaColumnWildcardNoRowException)
            {
                MessageBox.Show(MessageBoxIcon.None, "公式引用的列没有本表对应的行", MessageBoxButtons.OK, "", false);
                return false;
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex, null);
                // Unlike ConvertDisplayStringToFormula, this shows the raw exception message with
                // no prefix.
                MessageBox.Show(MessageBoxIcon.None, ex.Message, MessageBoxButtons.OK, "", false);
                return false;
            }
        }

        /// <summary>
        /// The FormulaEditing methods forward to the open chart setting editor and do nothing when
        /// none is open. This one calls the editor's SelectRefExpAtPos.
        /// </summary>
        public void FormulaEditing_RemoveRefAtPos()
        {
            if (_openingChartSettingEditor == null)
                return;
            _openingChartSettingEditor.FormulaEditing_SelectRefExpAtPos();
        }

        public void FormulaEditing_InsertRefTextAndFocus(string t)
        {
            if (_openingChartSettingEditor == null)
                return;
            _openingChartSettingEditor.FormulaEditing_ReplaceSelectedTextAndFocus(t);
        }

        public void FormulaEditing_ReplaceRefAtPos(string text)
        {
            if (_openingChartSettingEditor == null)
                return;
            _openingChartSettingEditor.FormulaEditing_ReplaceRefAtPos(text);
        }

        /// <summary>
        /// 是否使用通配符
        /// </summary>
        public bool FormulaEditing_UseWildcard()
        {
            // With no setting editor open, wildcard use is reported as false.
            if (_openingChartSettingEditor == null)
                return false;

            return _openingChartSettingEditor.FormulaEditing_UseWildcard();
        }

        /// <summary>
        /// Queues of panels keyed by card type. The field is static, so every ChartEditor instance
        /// shares them.
        /// </summary>
        private static Dictionary<ChartCardType, Queue<ChartPanelBase>> _freeChartDic = new Dictionary<ChartCardType, Queue<ChartPanelBase>>();
        /// <summary>
        /// Pairs a chart's guid with the guids of the charts it depends on.
        /// </summary>
        protected class ChartDependChartData
        {
            //该图表依赖于哪些图表
            public List<string> DependOtherChartsGuid;
            //当前图表
            public string CurrentChartGuid;
        }
        /// <summary>
        /// The toolbar is hidden by setting its width to zero; ShowControl_ToolBar restores the
        /// stored width.
        /// </summary>
        protected void HideControl_ToolBar()
        {
            this._pnlToolbar.Width = 0;
        }
        protected void ShowControl_ToolBar()
        {
            this._pnlToolbar.Width = _toolBarPanelWidth;
        }

        /// <summary>
        /// Entering full screen hides the toolbar, and leaving it shows the toolbar again.
        /// </summary>
        public void OnEnterFullScreen()
        {
            HideControl_ToolBar();
        }
        public void OnLeaveFullScreen()
        {
            ShowControl_ToolBar();
        }
    }
}
