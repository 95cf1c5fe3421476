/*
 * Builds a 480 by 300 window whose only control is a read-only, scrollable multiline box that
 * fills it and holds the text given to the constructor.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MELBEREN.Excel.Tool
{
    /// <summary>
    /// 错误日志: shows the given text, read-only.
    /// </summary>
    public class FrmInfo : Form
    {
        public FrmInfo(string text)
        {
            TextBox txtInfo = new TextBox();
            txtInfo.Multiline = true;
            txtInfo.ReadOnly = true;
            txtInfo.ScrollBars = ScrollBars.Both;
            txtInfo.Dock = DockStyle.Fill;
            txtInfo.Text = text;
            Controls.Add(txtInfo);
            ClientSize = new Size(480, 300);
            Text = "错误日志";
        }
    }
}
