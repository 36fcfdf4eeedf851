using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Galtetro.Model
{
    /// <summary>
    /// Replaces the data references in a text (signature lines, notes, comments) with their
    /// values: {项目名称}, {表格名称}, {表格编号}, {用户}, {日期}, {时间}. A name it does not know
    /// stays as written.
    /// </summary>
    public class DataReferenceManager
    {
        public string ReplaceString(string text, DataReferenceEvaluationContext context)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            var node = context?.CurrentTreeNode as TreeTableNode;
            var now = DateTime.Now;
            var values = new Dictionary<string, string>
            {
                { "项目名称", context?.Project?.Name },
                { "表格名称", context?.CurrentTreeNode?.Name },
                { "表格编号", node?.Number },
                { "用户", User.Current?.Name },
                { "日期", now.ToString("yyyy-MM-dd") },
                { "时间", now.ToString("HH:mm") }
            };
            return Regex.Replace(text, @"\{([^{}]+)\}", m =>
            {
                string value;
                return values.TryGetValue(m.Groups[1].Value.Trim(), out value) ? value ?? string.Empty : m.Value;
            });
        }
    }
}
