using System;
using System.Windows.Forms;

namespace PostProcess
{
    /// <summary>
    /// Asks for the navigation files of a RINEX observation file that has none beside it: one path
    /// per system (or one mixed file), and whether to use them for every file of the project.
    /// </summary>
    public class frmNavfileAdd : Form
    {
        private readonly TextBox[] boxes = new TextBox[5];
        private readonly CheckBox sameFile = new CheckBox();

        public string GpsNavPath { get { return boxes[0].Text; } }
        public string GloNavPath { get { return boxes[1].Text; } }
        public string CmpNavPath { get { return boxes[2].Text; } }
        public string GalNavPath { get { return boxes[3].Text; } }
        /// <summary>A mixed navigation file, used for GPS and the other systems it holds.</summary>
        public string ComNavPath { get { return boxes[4].Text; } }
        public bool IsUsedSameFile { get { return sameFile.Checked; } }

        public frmNavfileAdd()
        {
            Text = "Navigation files";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(520, 230);
            string[] names = { "GPS", "GLONASS", "BeiDou", "Galileo", "Mixed" };
            for (int i = 0; i < boxes.Length; i++)
            {
                Controls.Add(new Label { Text = names[i], Left = 10, Top = 14 + i * 30, Width = 70 });
                boxes[i] = new TextBox { Left = 85, Top = 10 + i * 30, Width = 340 };
                Controls.Add(boxes[i]);
                Button browse = new Button { Text = "...", Left = 435, Top = 9 + i * 30, Width = 75 };
                TextBox box = boxes[i];
                browse.Click += delegate
                {
                    using (OpenFileDialog dlg = new OpenFileDialog())
                    {
                        if (dlg.ShowDialog(this) == DialogResult.OK) box.Text = dlg.FileName;
                    }
                };
                Controls.Add(browse);
            }
            sameFile.Text = "Use these files for every observation file";
            sameFile.SetBounds(10, 160, 300, 24);
            Controls.Add(sameFile);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 350, Top = 195, Width = 75 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 435, Top = 195, Width = 75 };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
